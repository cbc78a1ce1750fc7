/*
 * Declares the operations a record class offers: loading from the database, with or without a
 * given id, from a reader or from XML. It also covers delete, save, update and insert within a
 * transaction, and export to XML.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Xml.Linq;

namespace RallaLin.database
{
    public interface IGynData
    {
        bool loadFromDB(DbTransaction transac, int loadedId);
        bool loadFromDB(DbTransaction transac);
        bool loadFromReader(DbDataReader reader);
        bool loadFromReader(DbDataReader reader, Dictionary<string, int> fields);
        bool alloToDeleteFromDB(DbTransaction transac);
        bool deleteFromDB(DbTransaction transac);
        bool saveToDB(DbTransaction transac);
        bool updateToDB(DbTransaction transac);
        bool insertIntoDB(DbTransaction transac);
        bool loadFromXML(XElement item, XNamespace ns = null);
        string ToXML();
    }
}
