/*
 * Gives each table class a reflection-driven way to read, write, delete and serialise itself.
 * Every public property without XmlIgnore is taken as a column of the same name, and the
 * class-level GynTableAttribute supplies the table and key names. Constructors first reset those
 * properties through InitDefaultValue, then fill them from a key, XML or a DbDataReader. saveToDB
 * picks insertIntoDB or updateToDB from the key and recordState, and the database methods run on
 * cnx, which must be set first. lastError is cleared at the start of most operations and keeps the
 * message of the last failure before it is rethrown or reported.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Reflection;
using System.Linq;
using System.Data.Common;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Data;

namespace RallaLin.database
{
	public class GynData : IGynData
	{
		/// <summary>
		/// recordState, cnx and lastError are public fields, so the property loops below never see
		/// them; XmlIgnore keeps them out of ToXML.
		/// </summary>
		[XmlIgnore]
		public RecordState recordState;
		
		[XmlIgnore]
		public Connexion cnx;
		
		/// <summary>
		/// pkid is a property, so its XmlIgnore is what keeps it out of the column loops and out of
		/// XML; it reads and writes whichever public property is named by the attribute's KeyName.
		/// </summary>
		[XmlIgnore]
		public virtual int pkid {
			get {
				var dataTable = (GynTableAttribute)this.GetType().GetCustomAttributes(false)
					.FirstOrDefault(t => t is GynTableAttribute);
				
				if (dataTable == null) {
					return 0;
				}
				
				var p = this.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public)
					.FirstOrDefault(t => t.Name == dataTable.KeyName);
				
				if (p == null) {
					return 0;
				}
				
				// The key property must be an int, since the unboxing cast throws for any other
				// type. With no attribute or no matching property the key reads as 0, which
				// saveToDB treats as a new record.
				return (int)p.GetValue(this,null);
			}
			// Setting the key silently does nothing when the attribute or the matching property is
			// missing.
			set {
				var dataTable = (GynTableAttribute)this.GetType().GetCustomAttributes(false)
					.FirstOrDefault(t => t is GynTableAttribute);
				
				if (dataTable == null) {
					return;
				}
				
				var p = this.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public)
					.FirstOrDefault(t => t.Name == dataTable.KeyName);
				
				if (p == null) {
					return;
				}
				
				p.SetValue(this,value,null);
				return;
			}
		}
		
		[XmlIgnore]
		public string lastError = string.Empty;
		
		public GynData()
		{
			InitDefaultValue();
		}
		/// <summary>
		/// InitDefaultValue resets the key property too, so it must run before the key is assigned
		/// or the key would end up 0.
		/// </summary>
		public GynData(int pkID)
		{
			InitDefaultValue();
			this.pkid = pkID;
		}
		public GynData(XElement item)
		{
			InitDefaultValue();
			loadFromXML(item);
		}
		public GynData(XElement item,XNamespace ns)
		{
			InitDefaultValue();
			loadFromXML(item,ns);
		}
		
		/// <summary>
		/// Constructors taking a Connexion store it in cnx; the others leave cnx null, so it must
		/// be assigned before any database call.
		/// </summary>
		public GynData(Connexion pCnx)
		{
			InitDefaultValue();
			this.cnx = pCnx;
		}
		public GynData(Connexion pCnx,int pkID)
		{
			InitDefaultValue();
			this.cnx = pCnx;
			this.pkid = pkID;
		}
		public GynData(DbDataReader reader)
		{
			InitDefaultValue();
			loadFromReader(reader);
		}
		public GynData(Connexion pCnx,DbDataReader reader)
		{
			InitDefaultValue();
			this.cnx = pCnx;
			loadFromReader(reader);
		}
		public GynData(DbDataReader reader,Dictionary<string,int>fields)
		{
			InitDefaultValue();
			loadFromReader(reader,fields);
		}
		public GynData(Connexion pCnx,DbDataReader reader,Dictionary<string,int>fields)
		{
			InitDefaultValue();
			this.cnx = pCnx;
			loadFromReader(reader,fields);
		}
		
		#region IGynData implementation
		public void BeginEdit()
		{
			// A record whose key is still 0 becomes Added; a record that already has a key keeps
			// its state.
			if (this.pkid == 0) {
				this.recordState = RecordState.Added;
			}
		}
		
		public void EndEdit()
		{
			// Only an Unchanged record becomes Modified, so an Added record stays Added until
			// insertIntoDB runs.
			if (this.recordState == RecordState.Unchanged) {
				this.recordState = RecordState.Modified;
			}
		}
		
		public void Clone(IGynData destItem)
		{
			try {
				// Copies every public property by name, pkid included, whose setter writes the
				// destination's key property again. Properties missing on destItem are skipped,
				// byte arrays are shared rather than duplicated, and a type mismatch makes
				// SetValue throw, rethrown unchanged.
				foreach(var srcInfo in this.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public)) {
					
					var destInfo = destItem.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public)
						.FirstOrDefault(t => t.Name == srcInfo.Name);
					
					if (destInfo != null) {
						destInfo.SetValue(destItem,srcInfo.GetValue(this,null),null);
					}
				}
			} catch (Exception) {
				throw;
			}
		}
		
				
		/// <summary>
		/// Gives each mapped property a value of its own type that the insert and update builders
		/// recognise as empty: DateTime.MinValue is written as SQL null. Any unlisted property type
		/// throws, so a new column type must be added here and in loadFromReader.
		/// </summary>
		protected virtual void InitDefaultValue()
		{
			this.lastError = string.Empty;
			
			foreach (PropertyInfo prop in this.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public)) {
				// Properties marked XmlIgnore, such as pkid, are skipped.
				if (!prop.GetCustomAttributes(false).Any(a=>a is XmlIgnoreAttribute)) {
					try {
						if (prop.PropertyType == typeof(string)){
							prop.SetValue(this,string.Empty,null);
						} else if (prop.PropertyType == typeof(char)){
							prop.SetValue(this,'\0',null);
						} else if (prop.PropertyType == typeof(byte[])){
							prop.SetValue(this,new byte[0],null);
						} else if (prop.PropertyType == typeof(Int16) ||
						           prop.PropertyType == typeof(short)){
							prop.SetValue(this,(short)0,null);
						} else if (prop.PropertyType == typeof(Int32) ||
						           prop.PropertyType == typeof(int)){
							prop.SetValue(this,0,null);
						} else if (prop.PropertyType == typeof(Double)){
							prop.SetValue(this,0,null);
						} else if (prop.PropertyType == typeof(float)){
							prop.SetValue(this,0.0f,null);
						} else if (prop.PropertyType == typeof(decimal)){
							prop.SetValue(this,(decimal)0.0,null);
						} else if (prop.PropertyType == typeof(DateTime)){
							prop.SetValue(this,DateTime.MinValue,null);
						} else if (prop.PropertyType == typeof(bool)){
							prop.SetValue(this,false,null);
						} else if (prop.PropertyType.BaseType == typeof(Enum)) {
							prop.SetValue(this,0,null);
						} else {
							throw new Exception("PropertyType non géré : " + this.GetType().Name + "." + prop.Name + "." + prop.PropertyType.FullName);
						}
					} catch (Exception e) {
						// The message is kept in lastError before propagating, so a constructor on
						// a class with an unsupported property type fails outright.
						this.lastError = e.Message;
						throw;
					}
				}
			}
		}
		
		public virtual bool loadFromDB(DbTransaction transac, int loadedId)
		{
			// Sets the key first, then loads the row for that key.
			this.pkid = loadedId;
			return loadFromDB(transac);
		}
		public virtual bool loadFromDB()
		{
			// Loads outside any transaction.
			return loadFromDB(null);
		}
		
		public virtual bool loadFromDB(DbTransaction transac)
		{
			this.lastError = string.Empty;
			
			var dataTable = (GynTableAttribute)this.GetType().GetCustomAttributes(false)
				.FirstOrDefault(t => t is GynTableAttribute);
			
			if (dataTable == null) {
				return false;
			}
			
			bool getData = false;
			var nbTries = 0;
			// Each attempt reopens a closed connection. A failure is retried only while the
			// connection is not open afterwards, and the fifth failure is rethrown, so the query
			// runs at most five times.
			while (true) {
				if (this.cnx.gynCnx.State != ConnectionState.Open) {
					this.cnx.gynCnx.Open();
				}
				
				using(DbCommand cmd = this.cnx.Factory.CreateCommand()) {
					cmd.Connection = this.cnx.gynCnx;
					// The key value is bound as a parameter named after the key column, giving a
					// statement shaped like select * from T where k = @k.
					cmd.CommandText = string.Format("select * from {0} where {1} = @{1}",
					                                dataTable.TableName,dataTable.KeyName);
					cmd.Parameters.Add(this.cnx.CreateParameter(dataTable.KeyName,this.pkid));
					cmd.Transaction = transac;
					try {
						using(DbDataReader sqlReader = cmd.ExecuteReader()) {
							// Only the first row is read. With no row, getData stays false and the
							// method returns false, yet recordState is still set to Unchanged.
							if (sqlReader.Read()) {
								getData = this.loadFromReader(sqlReader);
							}
							sqlReader.Close();
							this.recordState = RecordState.Unchanged;
						}
						return getData;
					} catch (Exception e) {
						nbTries = nbTries + 1;
						if (nbTries < 5 && this.cnx.gynCnx.State != ConnectionState.Open) {
							// on retente
							continue;
						} else {
							this.lastError = e.Message;
							throw;
						}
					} 
				}
			}
		}
		
		public virtual bool loadFromReader(DbDataReader reader)
		{
			// Builds the column-name-to-ordinal map with GynDataUtil.fieldsList on every call;
			// when reading many rows, passing one prebuilt map to the other overload avoids
			// rebuilding it.
			var fields = GynDataUtil.fieldsList(reader);
			return loadFromReader(reader, fields);
		}
		
		/// <summary>
		/// Only columns that GynDataUtil.CanRead accepts for a property are read; other properties
		/// keep their current values.
		/// </summary>
		public virtual bool loadFromReader(DbDataReader reader, Dictionary<string,int> fields)
		{
			this.lastError = string.Empty;
			
			try {
				// Each property is looked up in fields by its own name, so a column is loaded only
				// when its name matches a property.
				foreach(var prop in this.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public)) {
					if (!prop.GetCustomAttributes(false).Any(a=>a is XmlIgnoreAttribute) &&
                         GynDataUtil.CanRead(fields, reader, prop.Name)) {
						if (prop.PropertyType == typeof(string)){
							prop.SetValue(this,reader.GetString(fields[prop.Name]),null);
						} else if (prop.PropertyType == typeof(char)){
							prop.SetValue(this,reader.GetChar(fields[prop.Name]),null);
						} else if (prop.PropertyType == typeof(byte[])) {
							// A byte[] property accepts a binary column as is, or a string column
							// decoded by GynDataUtil.StringToBytes to match the BytesToString used
							// on write; any other column type leaves the value unchanged.
							if (reader.GetFieldType(fields[prop.Name]) == typeof(byte[])) {
								prop.SetValue(this,reader.GetValue(fields[prop.Name]),null);
							} 
							if (reader.GetFieldType(fields[prop.Name]) == typeof(string)) {
								prop.SetValue(this,GynDataUtil.StringToBytes(reader.GetString(fields[prop.Name])),null);
							}
						} else if (prop.PropertyType == typeof(Int32) || 
						           prop.PropertyType == typeof(int)){
							prop.SetValue(this,reader.GetInt32(fields[prop.Name]),null);
						} else if (prop.PropertyType == typeof(Int16) ||
						           prop.PropertyType == typeof(short)){
							prop.SetValue(this,reader.GetInt16(fields[prop.Name]),null);
						} else if (prop.PropertyType == typeof(Double) ||
						           prop.PropertyType == typeof(double)){
							prop.SetValue(this,reader.GetDouble(fields[prop.Name]),null);
						} else if (prop.PropertyType == typeof(Single) ||
						           prop.PropertyType == typeof(float)){
							prop.SetValue(this,reader.GetFloat(fields[prop.Name]),null);
						} else if (prop.PropertyType == typeof(decimal)){
							prop.SetValue(this,reader.GetDecimal(fields[prop.Name]),null);
						} else if (prop.PropertyType == typeof(DateTime)){
							prop.SetValue(this,reader.GetDateTime(fields[prop.Name]),null);
						} else if (prop.PropertyType == typeof(bool)){
							prop.SetValue(this,reader.GetBoolean(fields[prop.Name]),null);
						} else if (prop.PropertyType.BaseType == typeof(Enum)) {
							// Enum properties are read from int columns.
							prop.SetValue(this,reader.GetInt32(fields[prop.Name]),null);
						} else {
							throw new Exception("PropertyType non géré : " + prop.Name + " " + prop.PropertyType.Name);
						}
					} 
				}
			} catch (Exception e) {
				this.lastError = e.Message;
				throw;
			}
			
			// Success always returns true; every failure throws after setting lastError.
			return true;
		}
		
		public virtual bool alloToDeleteFromDB(DbTransaction transac)
		{
			// The base rule allows every deletion; subclasses override it to veto, and callers
			// must check it because deleteFromDB does not.
			return true;
		}
		
		public virtual bool deleteFromDB(DbTransaction transac)
		{
			this.lastError = string.Empty;
			
			try {
				var dataTable = (GynTableAttribute)this.GetType().GetCustomAttributes(false)
					.FirstOrDefault(t => t is GynTableAttribute);
				
				if (dataTable == null) {
					return false;
				}
				
				// The int key is written straight into the statement text. A missing row deletes
				// nothing, yet the method still returns true with recordState Deleted.
				string sql = string.Format("delete from {0} where {1} = {2}",
				                           dataTable.TableName,dataTable.KeyName,this.pkid);
				this.cnx.ExecuteNonQuery(sql,transac);
				this.recordState = RecordState.Deleted;
				return true;
			} catch (Exception e) {
				this.lastError = e.Message;
				throw;
			}
		}
		public virtual bool saveToDB(DbTransaction transac)
		{
			// A key of 0 or an Added state means a new record; for example, a freshly built object
			// whose key property is still the default 0 is inserted, and anything else is updated
			// by key.
			if (this.pkid == 0 || this.recordState == RecordState.Added) {
				return insertIntoDB(transac);
			}
			return updateToDB(transac);
		}
		
		public virtual bool updateToDB(DbTransaction transac)
		{
			this.lastError = string.Empty;
			
			try {
				var dataTable = (GynTableAttribute)this.GetType().GetCustomAttributes(false)
					.FirstOrDefault(t => t is GynTableAttribute);
				
				if (dataTable == null) {
					return false;
				}
				
				using(DbCommand sqlCmd = this.cnx.Factory.CreateCommand()) {
					sqlCmd.Connection = this.cnx.gynCnx;
					sqlCmd.Transaction = transac;
					
					String sql = "update {0} set ";
					
					// The key property is only bound as a parameter for the where clause and never
					// put in the set list; every other mapped column is assigned its current
					// value.
					foreach (PropertyInfo prop in this.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public)) {
						if (!prop.GetCustomAttributes(false).Any(a=>a is XmlIgnoreAttribute)) {
							if (prop.Name == dataTable.KeyName) {
								sqlCmd.Parameters.Add(this.cnx.CreateParameter(prop.Name,prop.GetValue(this,null)));
							} else if (prop.PropertyType == typeof(DateTime)) {
								// DateTime.MinValue, the default given by InitDefaultValue, is
								// written as SQL null.
								if ((DateTime)prop.GetValue(this,null) == DateTime.MinValue) {
									sql += string.Format("{0}=null, ",prop.Name);
								} else {
									sql += string.Format("{0}=@{0}, ",prop.Name);
									sqlCmd.Parameters.Add(this.cnx.CreateParameter(prop.Name,prop.GetValue(this,null)));
								}
							} else if (prop.PropertyType == typeof(byte[])) {
								// byte[] values are stored as text through
								// GynDataUtil.BytesToString.
								sql += string.Format("{0}=@{0}, ",prop.Name);
								sqlCmd.Parameters.Add(this.cnx.CreateParameter(prop.Name,GynDataUtil.BytesToString(prop.GetValue(this,null) as byte[])));
							} else {
								var p = (GynFieldAttribute)prop.GetCustomAttributes(false)
									.FirstOrDefault(t => t is GynFieldAttribute);
								
								if (p != null) {
									// A GynFieldAttribute's NullValue marks the value to write as
									// null; for example, an int property whose NullValue is 0
									// clears the column while it holds 0.
									if (p.NullValue.Equals(prop.GetValue(this,null))) {
										sql += string.Format("{0}=null, ",prop.Name);
									} else {
										sql += string.Format("{0}=@{0}, ",prop.Name);
										sqlCmd.Parameters.Add(this.cnx.CreateParameter(prop.Name,prop.GetValue(this,null)));	
									}
								} else {
									if (prop.GetValue(this,null) != null) {
										sql += string.Format("{0}=@{0}, ",prop.Name);
										sqlCmd.Parameters.Add(this.cnx.CreateParameter(prop.Name,prop.GetValue(this,null)));
									} else {
										sql += string.Format("{0}=null, ",prop.Name);
									}
								}
							}
						}	
					}
					if (sql.Length>0) {
						// Trims the comma and space left after the last assignment.
						sql = sql.Remove(sql.Length-2,2);
					}
					sql += " where {1} = @{1}";
					// The {0} and {1} placeholders are filled only now, with the table and key
					// names, once the column list is complete.
					sqlCmd.CommandText = string.Format(sql,dataTable.TableName,dataTable.KeyName);
					
					sqlCmd.ExecuteNonQuery();
					this.recordState = RecordState.Unchanged;
				}
				return true;
				
			} catch (Exception e) {
				// Unlike insertIntoDB, this reports failure by returning false with lastError set,
				// not by throwing.
				this.lastError = e.Message;
				return false;
			}
		}
		
		public virtual bool insertIntoDB(DbTransaction transac)
		{
			// Inserts with the provider rules free to assign a new key.
			return insertIntoDB(transac, false);
		}
		
		public virtual bool insertIntoDB(DbTransaction transac, bool forceId)
		{
			this.lastError = string.Empty;
			
			try {
				var dataTable = (GynTableAttribute)this.GetType().GetCustomAttributes(false)
					.FirstOrDefault(t => t is GynTableAttribute);
				
				if (dataTable == null) {
					return false;
				}
				// forceId stops the Firebird generator from replacing the current pkid; the MySQL
				// key handling below does not look at it.
				if (!forceId) {
					if (this.pkid == 0 || this.recordState == RecordState.Added) {
						if (this.cnx.DatabaseProvider == Connexion.firebird) {
							using(DbCommand firebirdCmd = cnx.CreateCommand()) {
								firebirdCmd.Connection = this.cnx.gynCnx;
								firebirdCmd.Transaction = transac;
								// The next key comes from a generator named G plus the upper-cased
								// table name, stepped by 1, and is stored in pkid so the key
								// column is inserted with that value.
								firebirdCmd.CommandText = "SELECT GEN_ID(G" + dataTable.TableName.ToUpper() + ",1) FROM RDB$DATABASE";
								this.pkid = (int)(long)firebirdCmd.ExecuteScalar();
							}
						}
					}
				}
				
				using(DbCommand sqlCmd = this.cnx.Factory.CreateCommand()) {
					sqlCmd.Connection = this.cnx.gynCnx;
					sqlCmd.Transaction = transac;
					
					String sql = "insert into {0} (";
					String sql2 = ") VALUES ( ";
					
					foreach (PropertyInfo prop in this.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public)) {
						// For a new MySQL record the key column is left out so the auto-increment
						// assigns it.
						if (!prop.GetCustomAttributes(false).Any(a=>a is XmlIgnoreAttribute)) {
							// hack mysql autoincrement
							if (prop.Name == dataTable.KeyName && this.cnx.DatabaseProvider == Connexion.mysql && (this.pkid == 0 || this.recordState == RecordState.Added)) {
								// nothing
							} else {
								// A null property value leaves its column out of the statement
								// altogether, unlike updateToDB, which writes null.
								if (prop.GetValue(this,null) != null) {
									sql += string.Format("{0}, ",prop.Name);
									// The same null mapping as updateToDB applies:
									// DateTime.MinValue and a GynFieldAttribute NullValue become
									// null, and byte[] goes through BytesToString.
									if (prop.PropertyType == typeof(DateTime)){
										if ((DateTime)prop.GetValue(this,null) == DateTime.MinValue) {
											sql2 += "null, ";
										} else {
											sql2 += string.Format("@{0}, ",prop.Name);
											sqlCmd.Parameters.Add(this.cnx.CreateParameter(prop.Name,prop.GetValue(this,null)));
										}
									} else if (prop.PropertyType == typeof(byte[])){
										sql2 += string.Format("@{0}, ",prop.Name);
										sqlCmd.Parameters.Add(this.cnx.CreateParameter(prop.Name,GynDataUtil.BytesToString(prop.GetValue(this,null) as byte[])));
									} else {
										var p = (GynFieldAttribute)prop.GetCustomAttributes(false)
											.FirstOrDefault(t => t is GynFieldAttribute);
										
										if (p != null) {
											if (p.NullValue.Equals(prop.GetValue(this,null))) {
												sql2 += "null, ";
											} else {
												sql2 += string.Format("@{0}, ",prop.Name);
												sqlCmd.Parameters.Add(this.cnx.CreateParameter(prop.Name,prop.GetValue(this,null)));	
											}
										} else {
											if (prop.GetValue(this,null) != null) {
												sql2 += string.Format("@{0}, ",prop.Name);
												sqlCmd.Parameters.Add(this.cnx.CreateParameter(prop.Name,prop.GetValue(this,null)));
											} else { 
												sql2 += "null, ";
											}
										}
									}
								}
							}
						}	
					}
					// Trims the trailing comma and space from both the column list and the value
					// list before joining them.
					if (sql.Length>0) {
						sql = sql.Remove(sql.Length-2,2);
					}
					if (sql2.Length>0) {
						sql2 = sql2.Remove(sql2.Length-2,2);
					}
					sql += sql2 + ")";
					
					sqlCmd.CommandText = string.Format(sql,dataTable.TableName,dataTable.KeyName);		
					if (this.pkid == 0 || this.recordState == RecordState.Added) {
						// A new MySQL record's generated key is read back with LAST_INSERT_ID on
						// the same command and connection, so it is the id from this insert, and
						// is stored in pkid.
						if (this.cnx.DatabaseProvider == Connexion.mysql) {
							sqlCmd.ExecuteNonQuery();
							sqlCmd.CommandText = "SELECT LAST_INSERT_ID()";
							this.pkid = Convert.ToInt32(sqlCmd.ExecuteScalar());
						} else {
							// pkid already computed, or given by the caller for any other provider
							sqlCmd.ExecuteNonQuery();
						}
					} else {
						sqlCmd.ExecuteNonQuery();
					}	
					// The record now counts as saved, so the next saveToDB updates it as long as
					// the key is non-zero.
					this.recordState = RecordState.Unchanged;
					return true;
				}
			} catch (Exception e) {
				this.lastError = e.Message;
				throw;
			}
		}
		#endregion
		
		#region Serialisation
		public virtual bool loadFromXML(XElement item, XNamespace ns = null)
		{
			this.lastError = string.Empty;
			// Matches each non-ignored property to a child element within ns, named after the
			// property or after its XmlElementAttribute ElementName. Missing elements leave the
			// property unchanged.
			if (ns == null) {
				ns = XNamespace.None;
			}
			try {
				foreach(var prop in this.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public)) {
					if (!prop.GetCustomAttributes(false).Any(a=>a is XmlIgnoreAttribute)) {
						string name = prop.Name;
						var p = (XmlElementAttribute)prop.GetCustomAttributes(false)
							.FirstOrDefault(t => t is XmlElementAttribute);

						if (p != null) {
							name = p.ElementName;
						}
						// Changement en mode HL7
						// on récupère la valeur de la balise, pas de l'attribut value
						if (item.Element(ns + name) != null) {
							// byte[] values are read as base64, the form XmlSerializer writes in
							// ToXML. Other types are parsed by their TypeConverter with the
							// invariant culture, so for example 1.5 needs a dot as the decimal
							// separator.
							if (prop.PropertyType == typeof(byte[])) {
								prop.SetValue(this, Convert.FromBase64String(item.Element(ns + name).Value),null);
							} else {
								CultureInfo cult = CultureInfo.InvariantCulture;
								TypeConverter converter = TypeDescriptor.GetConverter(prop.PropertyType);
								prop.SetValue(this,converter.ConvertFrom(null,cult,item.Element(ns + name).Value),null);
							}
						}
					}
				}
				// Returns true on success; any failure throws after setting lastError.
				return true;
			} catch (Exception e) {
				this.lastError = e.Message;
				throw;
			}
		}
		
		public string ToXML()
		{
			// Serialises the runtime type without an XML declaration, so members of the subclass
			// are written. XmlIgnore members such as cnx, recordState and pkid are left out.
			using(StringWriter writer = new StringWriter()) {
				XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
				xmlWriterSettings.OmitXmlDeclaration = true;
				XmlWriter xmlWriter = XmlWriter.Create(writer, xmlWriterSettings);
				
				var namespaces = new XmlSerializerNamespaces();
				// The empty prefix mapping keeps the xsi and xsd namespace declarations off the
				// root element.
				namespaces.Add(string.Empty,string.Empty);
				
				var serializer = new XmlSerializer(this.GetType());
				// On doit passer le type dynamique au sérializer sinon pas de renvoi des attributs hérités
				serializer.Serialize(xmlWriter, this, namespaces);
				
				return writer.ToString();
			}
		}
		#endregion
	}
}
