// Word och Excel för Pyramid CRM Connect (stand-in, inte Microsofts): ett dokument eller en arbetsbok
// i ett fönster, Spara som-dialogen, Words formulärfält och Excels celler och namn.
using System;
using System.Collections.Generic;

namespace OfficeHost
{
    /// <summary>A document on disk: where it was saved and whether it has changed since.</summary>
    class HostDocument
    {
        public HostDocument(string name)
        {
            Name = name;
            Path = "";
            Saved = true;
        }

        public string Name { get; private set; }

        public string Path { get; private set; }

        public bool Saved { get; set; }

        public string FullName
        {
            get { return (Path == "") ? Name : System.IO.Path.Combine(Path, Name); }
        }

        public void SaveAs(string fullName)
        {
            Path = System.IO.Path.GetDirectoryName(fullName);
            Name = System.IO.Path.GetFileName(fullName);
            Saved = true;
        }

        /// <summary>save FILE: the user saves the document; saveas FILE|cancel: the answer to the next Save As dialog.</summary>
        internal bool Execute(string command, string rest, SaveAsDialog saveAs)
        {
            if (command == "save") SaveAs(rest);
            else if (command == "saveas") saveAs.Answer = (rest == "cancel") ? null : rest;
            else return false;
            return true;
        }
    }

    class SaveAsDialog : Word.Dialog, Excel.Dialog
    {
        readonly HostDocument document;

        /// <summary>The file the user will save as, or null for Cancel.</summary>
        public string Answer;

        public SaveAsDialog(HostDocument document)
        {
            this.document = document;
        }

        public string Name { get; set; }

        /// <summary>
        /// No dialog appears: with no saveas answer pending it returns 0 for Cancel; otherwise it
        /// saves under the answer, returns -1 and clears the answer, so each answer serves one
        /// Show. Word and Excel ask the user instead.
        /// </summary>
        public int Show()
        {
            if (Answer == null)
            {
                Host.Print("Save As: cancelled");
                return 0;
            }
            document.SaveAs(Answer);
            Host.Print("Save As: " + Answer);
            Answer = null;
            return -1;
        }
    }

    class WordApp : Word.Application, Word.Dialogs, Word.Window, Word.Selection, Word.Range, Word.FormFields
    {
        readonly WordDocument document;
        readonly SaveAsDialog saveAs;
        readonly List<WordFormField> formFields = new List<WordFormField>();

        public WordApp()
        {
            document = new WordDocument(this);
            saveAs = new SaveAsDialog(document);
        }

        public Word.Window ActiveWindow { get { return this; } }

        public Word.Document ActiveDocument { get { return document; } }

        public Word.Dialogs Dialogs { get { return this; } }

        public Word.Dialog Item(int index)
        {
            // Only the Save As dialog exists; any other index throws, whereas Word offers its
            // whole list of dialogs.
            if (index != Word.constants.wdDialogFileSaveAs) throw new ArgumentException("no Word dialog " + index);
            return saveAs;
        }

        // Fönstret, markeringen och dess område.
        public Word.Document Document { get { return document; } }

        public Word.Selection Selection { get { return this; } }

        public Word.Range Range { get { return this; } }

        // Dokumentets formulärfält.
        public int Count { get { return formFields.Count; } }

        public Word.FormField Item(object index)
        {
            return formFields[(int)index - 1];
        }

        /// <summary>
        /// Range and type are ignored, unlike Word, which puts the field at the range; the name
        /// comes from the count, e.g. Text3 for the third field.
        /// </summary>
        public Word.FormField Add(Word.Range range, Word.WdFieldType type)
        {
            var field = new WordFormField { Name = "Text" + (formFields.Count + 1) };
            formFields.Add(field);
            document.Saved = false;
            return field;
        }

        internal bool Execute(string command, string rest)
        {
            return document.Execute(command, rest, saveAs);
        }
    }

    class WordDocument : HostDocument, Word.Document
    {
        readonly WordApp word;

        public WordDocument(WordApp word) : base("Dokument1")
        {
            this.word = word;
        }

        public Word.FormFields FormFields { get { return word; } }
    }

    class WordFormField : Word.FormField
    {
        string result;

        public string Name { get; set; }

        public string Result
        {
            get { return result; }
            set
            {
                result = value;
                Host.Print("formfield " + Name + " = " + value);
            }
        }
    }

    class ExcelApp : Excel.Application, Excel.Names, Excel.Dialogs
    {
        const int xlDialogSaveAs = 5;

        readonly Workbook workbook = new Workbook();
        readonly SaveAsDialog saveAs;
        Cell activeCell;

        public ExcelApp()
        {
            saveAs = new SaveAsDialog(workbook);
            activeCell = new Cell(workbook, "A1");
        }

        public Excel.Range ActiveCell { get { return activeCell; } }

        public Excel.Workbook ActiveWorkbook { get { return workbook; } }

        public Excel.Names Names { get { return this; } }

        public Excel.Dialogs Dialogs { get { return this; } }

        /// <summary>
        /// Null here, unlike Excel, which returns its LanguageSettings object.
        /// </summary>
        public Office9.LanguageSettings LanguageSettings { get { return null; } }

        public Excel.Dialog this[int index]
        {
            get
            {
                if (index != xlDialogSaveAs) throw new ArgumentException("no Excel dialog " + index);
                return saveAs;
            }
        }

        /// <summary>
        /// Only prints the name and the cell's address and returns null; Excel keeps the name and
        /// returns the new Name object.
        /// </summary>
        public object Add(object Name, object RefersTo, object Visible, object MacroType, object ShortcutKey, object Category,
            object NameLocal, object RefersToLocal, object CategoryLocal, object RefersToR1C1, object RefersToR1C1Local)
        {
            Host.Print("name " + Name + " = " + ((Cell)RefersTo).Address);
            return null;
        }

        /// <summary>cell B2: the user selects a cell; save and saveas as for Word.</summary>
        internal bool Execute(string command, string rest)
        {
            if (command != "cell") return workbook.Execute(command, rest, saveAs);
            activeCell = new Cell(workbook, rest);
            return true;
        }
    }

    class Workbook : HostDocument, Excel.Workbook
    {
        public Workbook() : base("Bok1")
        {
        }

        public void Save()
        {
            Saved = true;
        }
    }

    class Cell : Excel.Range
    {
        readonly Workbook workbook;

        public Cell(Workbook workbook, string address)
        {
            this.workbook = workbook;
            Address = address;
        }

        public string Address { get; private set; }

        /// <summary>
        /// Value can only be set here; Excel's Range.Value can also be read.
        /// </summary>
        public object Value
        {
            set
            {
                workbook.Saved = false;
                Host.Print("cell " + Address + " = " + value);
            }
        }
    }
}
