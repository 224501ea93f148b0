/*
 * Runs Word and Excel sessions and checks what the add-in does in a document: copying the saved
 * file to Pyramid, inserting standard and own fields, and the checks before each of these.
 * Document copies log 0 as the parent window.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace PyramidCRMConnect.Tests
{
    public class WordExcelTests
    {
        [Fact]
        public void WordCopiesTheSavedDocumentAndInsertsStandardAndOwnFields()
        {
            using (var s = new OfficeSession())
            {
                s.Start("word");
                s.Do("save /dokument/Offert.docx", "press CopyToPyramid");
                Assert.Equal("CopyDocNoReference(0 | /dokument/Offert.docx)", s.Log.Last());

                // Inserting the same standard field twice gives the second one a _1 suffix, so
                // field names stay unique.
                Assert.Equal("formfield CustomerLegalID = Kundnr(Kundnamn, kundnr)\nformfield CustomerLegalID_1 = Kundnr(Kundnamn, kundnr)\n",
                    s.Do("press StandardField_CustomerLegalID CustomerLegalID", "press StandardField_CustomerLegalID CustomerLegalID"));

                s.Do("press InsertOwnField");
                // An own field with an empty data number is refused with a dialog, and nothing is
                // inserted.
                Assert.Equal(new[] { "Ange ett datanummer." }, s.Dialogs);
                // After inserting, the typed text and data number appear as items in the ribbon's
                // lists.
                Assert.Equal("formfield D123 = Ordernr\nribbon FieldText: text \"Ordernr\", items [Ordernr]\nribbon FieldDataNbr: items [D123]\n",
                    s.Do("type FieldDataNbr D123", "type FieldText Ordernr", "press InsertOwnField"));
            }
        }

        [Fact]
        public void WordChecksPyramidFolderSavingAndDataNumbers()
        {
            using (var s = new OfficeSession())
            {
                s.Start("word", pyramidFolder: "/finns/inte").Do("press CopyToPyramid");
                Assert.Equal(new[] { "Pyramidmappen (/finns/inte) kan inte hittas.\n\nStart av Pyramid CRM Connect avbryts." }, s.Dialogs);

                s.Dialogs.Clear();
                s.Start("word");
                // An unsaved document prompts Save As, and cancelling it stops the copy.
                Assert.Equal("Save As: cancelled\n", s.Do("press CopyToPyramid"));
                s.Do("save /dokument/Brev.docx", "press StandardField_Contact ContactName", "saveas /dokument/Brev2.docx");
                Assert.Equal("Save As: /dokument/Brev2.docx\n", s.Do("press CopyToPyramid"));
                Assert.Equal("CopyDocNoReference(0 | /dokument/Brev2.docx)", s.Log.Last());

                s.Do("type FieldDataNbr 12a", "press InsertOwnField");
                // A data number such as 12a, with letters after the digits, is refused with a
                // dialog.
                Assert.Equal(new[] { "12a är inte ett giltigt datanummer." }, s.Dialogs);
                // #45 is accepted as D45. With no text typed, the field is named Eget fält, and
                // the second insert gets the _1 suffix.
                Assert.Equal("formfield D45 = Eget fält\nformfield D45_1 = Eget fält\n",
                    string.Concat(s.Do("type FieldDataNbr #45", "press InsertOwnField", "press InsertOwnField").Split('\n').Where(l => l.StartsWith("formfield")).Select(l => l + "\n")));
            }
        }

        [Fact]
        public void ExcelNamesTheActiveCellAndCopiesTheWorkbook()
        {
            using (var s = new OfficeSession())
            {
                s.Start("excel");
                // Excel names the active cell after the field and writes the field's label into
                // it. The own field D77 becomes the name D_77.
                Assert.Equal("name ContactEmail = B2\ncell B2 = E-post(Kontaktperson)\n", s.Do("cell B2", "press StandardField_Contact ContactEmail"));
                Assert.StartsWith("name D_77 = C3\ncell C3 = Ordernr\n", s.Do("cell C3", "type FieldDataNbr D77", "type FieldText Ordernr", "press InsertOwnField"));

                // As in Word, an unsaved workbook asks for Save As first, and cancelling it stops
                // the copy.
                Assert.Equal("Save As: cancelled\n", s.Do("press CopyToPyramid"));
                s.Do("saveas /dokument/Bok.xlsx", "press CopyToPyramid");
                Assert.Equal("CopyDocNoReference(0 | /dokument/Bok.xlsx)", s.Log.Last());
                Assert.Empty(s.Dialogs);
            }
        }
    }
}
