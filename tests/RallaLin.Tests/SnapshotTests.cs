/*
 * Tests how FSE_FACTURE_TYPEex reads the INI-style snapshot in fse_empreinte into Prestations and
 * writes it back. The [Prestation] section has one key per field, with the values of successive
 * prestations joined by '+'. The tests check decimal parsing under a French culture, that a
 * repeated LoadPrestations does not add rows, and that SaveToString keeps other sections such as
 * [Patient].
 */
using System.Globalization;
using System.Linq;
using System.Threading;
using MiraRia;
using RallaLin.database;
using Xunit;

namespace RallaLin.Tests
{
    public class SnapshotTests
    {
        /// <summary>
        /// Decimals mix comma and dot separators ("1,5", "25.00", "12,50"), and "+JKHD001" leaves
        /// the first prestation's value empty.
        /// </summary>
        const string Snapshot =
            "[Patient]\r\nNom=Dupré\r\n" +
            "[Prestation]\r\nQuantite=1+2\r\nCode=C+K\r\nCoefficient=1+1,5\r\nMontant_honoraires=25.00+12,50\r\n" +
            "Qualificatif_depense=N+E\r\nCode_CCAM=+JKHD001\r\nModificateurs_CCAM=+F\r\nCode_suppl_CCAM=+1\r\nCode_affine=+A\r\n";

        static FSE_FACTURE_TYPEex Facture()
        {
            return new FSE_FACTURE_TYPEex { libelle_actes = "C + K", fse_empreinte = GynDataUtil.StringToBytes(Snapshot) };
        }

        [Fact]
        public void LoadPrestations_reads_each_line_whatever_the_culture()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // fr-FR uses the comma as its decimal separator, so forcing it checks that parsing
            // does not depend on culture. The finally block restores the previous culture for the
            // other tests.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("fr-FR");
            try {
                var facture = Facture();
                facture.LoadPrestations();

                Assert.Equal(new[] { 1m, 2m }, facture.Prestations.Select(p => p.Quantite));
                Assert.Equal(new[] { "C", "K" }, facture.Prestations.Select(p => p.Code));
                Assert.Equal(new[] { 1m, 1.5m }, facture.Prestations.Select(p => p.Coefficient));
                Assert.Equal(new[] { 25m, 12.5m }, facture.Prestations.Select(p => p.Montant_honoraires));
                Assert.Equal(new[] { "N", "E" }, facture.Prestations.Select(p => p.Qualificatif_depense));
                Assert.Equal(new[] { "", "JKHD001" }, facture.Prestations.Select(p => p.Code_CCAM));
                Assert.Equal(new[] { "", "F" }, facture.Prestations.Select(p => p.Modificateurs_CCAM));
                Assert.Equal(new[] { "", "1" }, facture.Prestations.Select(p => p.Code_suppl_CCAM));
                Assert.Equal(new[] { "", "A" }, facture.Prestations.Select(p => p.Code_affine));
                // ToString is expected to give libelle_actes.
                Assert.Equal("C + K", facture.ToString());
            } finally {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void SaveToString_writes_the_lines_back_and_keeps_the_rest()
        {
            var facture = Facture();
            facture.LoadPrestations();
            // A second load must still give two prestations, so LoadPrestations replaces the list
            // instead of adding to it.
            facture.LoadPrestations();
            Assert.Equal(2, facture.Prestations.Count);

            facture.Prestations[1].Code = "KE";
            facture.Prestations[1].Montant_honoraires = 13.75m;
            string text = facture.SaveToString();
            Assert.Contains("Nom=Dupré", text);

            // Reading the saved text back brings back the edits to the second prestation, and
            // unchanged values such as the coefficient parsed from "1,5" stay the same.
            facture.fse_empreinte = GynDataUtil.StringToBytes(text);
            facture.LoadPrestations();
            Assert.Equal(new[] { "C", "KE" }, facture.Prestations.Select(p => p.Code));
            Assert.Equal(new[] { 25m, 13.75m }, facture.Prestations.Select(p => p.Montant_honoraires));
            Assert.Equal(new[] { 1m, 1.5m }, facture.Prestations.Select(p => p.Coefficient));
            Assert.Equal(new[] { "", "JKHD001" }, facture.Prestations.Select(p => p.Code_CCAM));
        }
    }
}
