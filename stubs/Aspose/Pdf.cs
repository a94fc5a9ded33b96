// Stands in for Aspose.Pdf as 011 calls it (PdfAsposeDocument, PdfAsposeXmlConverter, PdfAsposeCoverCreator,
// PdfAsposeFileSign, DigitalSignatureBiz): Document (pages, form fields, save), the PdfFileMend and
// PdfFileSignature facades and ExternalSignature; the work is done by PDFsharp 6.2.4.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
using PdfSharp.Pdf.IO;

namespace Aspose.Pdf
{
    public class Document : IDisposable
    {
        internal PdfDocument Pdf;

        public Document() { Pdf = new PdfDocument(); }

        public Document(string filename) { Pdf = PdfReader.Open(filename, PdfDocumentOpenMode.Modify); }

        public Document(Stream input) { Pdf = PdfReader.Open(input, PdfDocumentOpenMode.Modify); }

        public static bool IsLicensed => false;


        public PageCollection Pages => new PageCollection(this);

        public Form Form => new Form(this);

        public void Save(Stream output) => Pdf.Save(output, false);

        public void Dispose() => Pdf.Dispose();
    }

    public class Page
    {
        internal Document Owner;
        internal int Index;
    }

    /// <summary>Pages, numbered from 1.</summary>
    public class PageCollection
    {
        private readonly Document _document;

        internal PageCollection(Document document) { _document = document; }

        public int Count => _document.Pdf.PageCount;

        public Page this[int number] => new Page { Owner = _document, Index = number - 1 };

        /// <summary>Copies a page of another document to the end, with its form fields.</summary>
        public void Add(Page page)
        {
            var saved = new MemoryStream();
            page.Owner.Pdf.Save(saved, false);
            var source = PdfReader.Open(saved, PdfDocumentOpenMode.Import);
            var added = _document.Pdf.AddPage(source.Pages[page.Index]);

            var annotations = added.Elements.GetArray("/Annots");
            if (annotations == null) return;
            var fields = _document.Form.FieldArray();
            foreach (var item in annotations.Elements)
            {
                var field = (item as PdfReference)?.Value as PdfDictionary ?? item as PdfDictionary;
                if (field == null || !field.Elements.ContainsKey("/FT") && !field.Elements.ContainsKey("/Parent")) continue;
                while (field.Elements.GetReference("/Parent")?.Value is PdfDictionary parent) field = parent;
                if (!fields.Elements.Contains(field.Reference)) fields.Elements.Add(field.Reference);
            }
        }
    }

    public class Form
    {
        private readonly Document _document;

        internal Form(Document document) { _document = document; }

        public IEnumerable<Field> Fields =>
            Dictionaries((_document.Pdf.Internals.Catalog.Elements.GetObject("/AcroForm") as PdfDictionary)?.Elements.GetArray("/Fields"))
                .Select(f => new Field(f)).ToList();

        /// <summary>The field of this full name (partial names joined by '.'), or null.</summary>
        public Field this[string fullName]
        {
            get
            {
                var level = (_document.Pdf.Internals.Catalog.Elements.GetObject("/AcroForm") as PdfDictionary)?.Elements.GetArray("/Fields");
                PdfDictionary field = null;
                foreach (var part in fullName.Split('.'))
                {
                    field = Dictionaries(level).FirstOrDefault(f => f.Elements.GetString("/T") == part);
                    if (field == null) return null;
                    level = field.Elements.GetArray("/Kids");
                }
                return new Field(field);
            }
        }

        internal static IEnumerable<PdfDictionary> Dictionaries(PdfArray array) =>
            array?.Elements.Select(i => (i as PdfReference)?.Value as PdfDictionary ?? i as PdfDictionary).Where(d => d != null)
            ?? Enumerable.Empty<PdfDictionary>();

        internal PdfArray FieldArray()
        {
            var catalog = _document.Pdf.Internals.Catalog;
            if (!(catalog.Elements.GetObject("/AcroForm") is PdfDictionary form))
            {
                form = new PdfDictionary(_document.Pdf);
                _document.Pdf.Internals.AddObject(form);
                catalog.Elements.SetReference("/AcroForm", form);
            }
            form.Elements.SetBoolean("/NeedAppearances", true);
            if (!(form.Elements.GetObject("/Fields") is PdfArray fields))
            {
                fields = new PdfArray(_document.Pdf);
                form.Elements.SetValue("/Fields", fields);
            }
            return fields;
        }
    }

    public class Field
    {
        private readonly PdfDictionary _field;

        internal Field(PdfDictionary field) { _field = field; }

        /// <summary>Bit 1 of the field flags (/Ff).</summary>
        public bool ReadOnly
        {
            get => (_field.Elements.GetInteger("/Ff") & 1) != 0;
            set => _field.Elements.SetInteger("/Ff", value ? _field.Elements.GetInteger("/Ff") | 1 : _field.Elements.GetInteger("/Ff") & ~1);
        }

        /// <summary>Sets the field's value; viewers draw it anew (NeedAppearances).</summary>
        public string Value
        {
            set
            {
                _field.Elements.SetString("/V", value);
                _field.Elements.Remove("/AP");
                foreach (var kid in Form.Dictionaries(_field.Elements.GetArray("/Kids"))) kid.Elements.Remove("/AP");
                var form = _field.Owner.Internals.Catalog.Elements.GetObject("/AcroForm") as PdfDictionary;
                form?.Elements.SetBoolean("/NeedAppearances", true);
            }
        }
    }
}
