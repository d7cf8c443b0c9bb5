/*
 * Checks the export of a wallet to an Excel workbook and the import of contacts from a CSV named
 * by an environment variable. Each export fact builds a wallet with SafeFileTests.CreateTestFile
 * in its own TempFolder and reads the result back through ClosedXML. The contacts facts depend on
 * OUTLOOK_CONTACTS; the first sets it and clears it in finally, so the last fact finds no folder.
 */
using System;
using System.IO;
using ClosedXML.Excel;
using QuaveTec.DataWallet;
using Xunit;

namespace DataWallet.Tests
{
    public class OfficeTests
    {
        [Fact]
        public void ExportWritesOneSheetPerSetWithHeaderAndRows()
        {
            using (TempFolder tmp = new TempFolder())
            {
                string path = tmp.File("wallet.xlsx");
                SafeFile sf = new SafeFileTests().CreateTestFile("w", null);
                string msg;
                Assert.True(ExcelExport.ConvertSets(sf, path, out msg), msg);
                using (XLWorkbook book = new XLWorkbook(path))
                {
                    // Two sets give two sheets; row 1 holds bold headers, with PIN in column E,
                    // and data starts on row 2, so A3 and B3 belong to second records.
                    Assert.Equal(2, book.Worksheets.Count);
                    IXLWorksheet cards = book.Worksheet("Charge Cards");
                    Assert.Equal("PIN", cards.Cell("E1").GetString());
                    Assert.True(cards.Cell("A1").Style.Font.Bold);
                    Assert.Equal("Capitol One", cards.Cell("A3").GetString());
                    Assert.Equal("shopper01", book.Worksheet(1).Cell("B3").GetString());
                }
            }
        }

        [Fact]
        public void ExportReportsASetNameThatNoSheetMayHave()
        {
            using (TempFolder tmp = new TempFolder())
            {
                SafeFile sf = new SafeFileTests().CreateTestFile("w", null);
                ((SafeSet)sf.Sets[0]).Name = "Bank/Cards";
                string msg;
                Assert.False(ExcelExport.ConvertSets(sf, tmp.File("w.xlsx"), out msg));
                Assert.NotEmpty(msg);
                Assert.False(File.Exists(tmp.File("w.xlsx")));
            }
        }

        [Fact]
        public void ContactsImportTakesChosenPropertiesAndSkipsEmptyContacts()
        {
            using (TempFolder tmp = new TempFolder())
            {
                string csv = tmp.File("contacts.csv");
                // The second contact has only a phone, which was not chosen, so it is skipped as
                // empty; the third has a comma inside quotes that must stay in the name.
                File.WriteAllText(csv, "FullName,Email1Address,BusinessTelephoneNumber\n" +
                    "Ann Lee,ann@example.org,555-1\n" + ",,555-2\n" + "\"Bo, Jr\",bo@example.org,\n");
                Environment.SetEnvironmentVariable("OUTLOOK_CONTACTS", csv);
                try
                {
                    using (OutlookImport imp = new OutlookImport())
                    {
                        Assert.Equal(new[] { "FullName", "Email1Address", "BusinessTelephoneNumber" }, imp.ContactItemProperties());
                        string msg;
                        SafeSet ss = imp.ImportContacts("Contacts", new[] { "Email1Address", "FullName" }, out msg);
                        Assert.Null(msg);
                        Assert.Equal(2, ss.Rows.Count);
                        // Fields follow the order of the chosen properties, email then name, not
                        // the CSV column order.
                        Assert.Equal(new[] { "bo@example.org", "Bo, Jr" }, ((SafeRow)ss.Rows[1]).Fields.ToArray());
                    }
                }
                finally
                {
                    Environment.SetEnvironmentVariable("OUTLOOK_CONTACTS", null);
                }
            }
        }

        [Fact]
        public void ContactsImportWithoutTheFolderSaysSo()
        {
            using (OutlookImport imp = new OutlookImport())
            {
                string msg;
                Assert.Null(imp.ImportContacts("Contacts", new[] { "FullName" }, out msg));
                // Without the variable the import returns null with this message, and the property
                // list is empty.
                Assert.Equal("Unable to access Contacts folder", msg);
                Assert.Empty(imp.ContactItemProperties());
            }
        }
    }
}
