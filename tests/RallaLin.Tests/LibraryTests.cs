/*
 * Tests that need no database. They cover the XML round trip of an FSE_FACTURE_TYPE and the
 * LibFileDir path helpers. They also check that LibFileDir.moveFiles replaces files, and that
 * StringUtil.BaseToStr pads its result.
 */
using System;
using System.IO;
using System.Xml.Linq;
using RallaLin.database;
using RallaLin.library;
using Xunit;

namespace RallaLin.Tests
{
    public class LibraryTests
    {
        [Fact]
        public void ToXML_is_read_back_by_the_XElement_constructor()
        {
            // The values test the XML round trip: the label has markup characters and an accented
            // letter, the bytes include 0 and 200, which are not printable text, and the date has
            // seconds.
            var facture = new FSE_FACTURE_TYPE {
                id = 7, libelle = "Consultation <été>", fse_montant = 12.50m,
                date_acte = new DateTime(2026, 3, 4, 10, 20, 30), fse_empreinte = new byte[] { 0, 200, 65 }
            };

            var copy = new FSE_FACTURE_TYPE(XElement.Parse(facture.ToXML()));

            Assert.Equal(7, copy.id);
            Assert.Equal("Consultation <été>", copy.libelle);
            Assert.Equal(12.50m, copy.fse_montant);
            Assert.Equal(new DateTime(2026, 3, 4, 10, 20, 30), copy.date_acte);
            Assert.Equal(new byte[] { 0, 200, 65 }, copy.fse_empreinte);
        }

        [Fact]
        public void LibFileDir_splits_paths()
        {
            // fileName keeps the extension by default, and with false it drops only the last one.
            // With false, ".config" stays whole, so a leading dot does not start an extension.
            // fileExtension includes the dot unless given false. A dot in a folder name, as in
            // "/fse.d/acte", gives no extension.
            Assert.Equal("acte.tar.gz", LibFileDir.fileName(@"C:\fse\acte.tar.gz"));
            Assert.Equal("acte.tar", LibFileDir.fileName("/fse/acte.tar.gz", false));
            Assert.Equal(".config", LibFileDir.fileName("/home/.config", false));
            Assert.Equal(".gz", LibFileDir.fileExtension(@"C:\fse\acte.tar.gz"));
            Assert.Equal("gz", LibFileDir.fileExtension("acte.tar.gz", false));
            Assert.Equal(string.Empty, LibFileDir.fileExtension("/fse.d/acte"));
            // fileDirectory keeps the trailing backslash, even when the folder and the file have
            // the same name.
            Assert.Equal(@"C:\fse\", LibFileDir.fileDirectory(@"C:\fse\acte.tar.gz"));
            Assert.Equal(@"C:\acte\", LibFileDir.fileDirectory(@"C:\acte\acte"));
            // A backslash is added only when missing. The ref form leaves an empty string empty
            // instead of turning it into a lone backslash.
            Assert.Equal(@"C:\fse\", LibFileDir.AppendBackSlash(@"C:\fse"));
            Assert.Equal(@"C:\fse\", LibFileDir.AppendBackSlash(@"C:\fse\"));

            string folder = @"C:\fse", empty = string.Empty;
            LibFileDir.AppendBackSlash(ref folder);
            LibFileDir.AppendBackSlash(ref empty);
            Assert.Equal(@"C:\fse\", folder);
            Assert.Equal(string.Empty, empty);
        }

        [Fact]
        public void StringUtil_BaseToStr_pads_with_leading_zeros()
        {
            // The number is written in the STR_BASE base and padded with leading zeros to 4
            // characters.
            Assert.Equal("0031", StringUtil.BaseToStr(100, StringUtil.STR_BASE, 4));
        }

        [Fact]
        public void LibFileDir_moveFiles_replaces_files_of_the_same_name()
        {
            // GUID-named folders under the temp path keep runs apart, and both are deleted at the
            // end.
            string source = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            string destination = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            File.WriteAllText(Path.Combine(source, "a.txt"), "nouveau");
            File.WriteAllText(Path.Combine(source, "b.txt"), "b");
            File.WriteAllText(Path.Combine(source, "c.log"), "c");
            File.WriteAllText(Path.Combine(destination, "a.txt"), "ancien");

            // Only *.txt matches, so a.txt replaces the older copy in the destination, b.txt
            // moves, and c.log is the only file left in the source.
            Assert.True(LibFileDir.moveFiles(source, destination, "*.txt"));

            Assert.Equal("nouveau", File.ReadAllText(Path.Combine(destination, "a.txt")));
            Assert.True(File.Exists(Path.Combine(destination, "b.txt")));
            Assert.Equal(new[] { Path.Combine(source, "c.log") }, Directory.GetFiles(source));
            Directory.Delete(source, true);
            Directory.Delete(destination, true);
        }
    }
}
