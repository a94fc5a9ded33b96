/*
 * Holds the capture module's data models: scanner capabilities parsed from comma-separated TWAIN
 * strings, acquired image records, filters and settings. CapabilityEntity splits a capability
 * string and uses its second field to pick a parser. CapabilityCollection keeps those entries,
 * re-reads a capability through TWAINCSToolkit and rebuilds a string in the same layout with a new
 * current value. AcquiredFileEntity tracks one captured image from raw bitmap to processed files,
 * and AcquiredFileCollection matches entries by their ID when replacing one. FilterCollection,
 * FilterEntity and SettingsEntity only carry values.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using TWAINWorkingGroup.TWAIN;
using TWAINWorkingGroupToolkit;

namespace Fenbeto.Econtent.Ecm.Library.Capture.Entities
{
    /// <summary>
    /// Parsed form of one capability string. The fields stored here depend on Type, and
    /// GetValueToSetCapability writes them back out in the same layout.
    /// </summary>
    public class CapabilityEntity
    {
        public CAP Capability { get; set; }

        public string Type { get; set; }
        public string DataType { get; set; }
        public string CurrentValue { get; set; }
        public string CurrentDescription { get; set; }
        public string Option { get; set; }

        /// <summary>
        /// For a range this holds two items, the lower and upper bounds. For other containers it
        /// holds every field from index 6 on. For one-value and unsupported capabilities it is
        /// empty.
        /// </summary>
        public string[] AcceptedValues { get; set; }

        public string Value { get; set; }
        public bool Supported { get; set; }

        /// <summary>
        /// Leaves AcceptedValues null, unlike the parsing constructor; GetValueToSetCapability
        /// checks for that null when looking up an index.
        /// </summary>
        public CapabilityEntity()
        {

        }

        /// <summary>
        /// An unsupported capability keeps only Capability and Supported, with an empty
        /// AcceptedValues and null strings. In that case value is never read, so it may be null.
        /// </summary>
        public CapabilityEntity(CAP capability, string value, bool supported)
        {
            Capability = capability;
            Supported = supported;

            AcceptedValues = new string[0];
            if (!supported) return;

            // The string needs at least two fields, because the second is always read to choose
            // the parser. A range needs eight fields and a one-value needs four, or an
            // IndexOutOfRangeException follows.
            string[] brokenValue = value.Split(',');
            for (int i = 0; i < brokenValue.Length; i++)
            {
                // Anything other than TWON_RANGE or TWON_ONEVALUE goes to the positional parser in
                // Other.
                switch (brokenValue[1])
                {
                    case "TWON_RANGE":
                        TwonRange(brokenValue);
                        break;
                    case "TWON_ONEVALUE":
                        TwonOneValue(brokenValue);
                        break;
                    default:
                        Other(brokenValue);
                        break;
                }
            }
        }

        /// <summary>
        /// Layout is capability, type, data type, current value. AcceptedValues stays the empty
        /// array set by the constructor.
        /// </summary>
        void TwonOneValue(string[] brokenValue)
        {
            Type = brokenValue[1];
            DataType = brokenValue[2];
            CurrentValue = brokenValue[3];
        }

        /// <summary>
        /// Layout is capability, type, data type, lower, upper, option, current, description. For
        /// example 'C,TWON_RANGE,D,1,10,1,5,5' gives AcceptedValues [1,10], Option 1 and
        /// CurrentValue 5.
        /// </summary>
        void TwonRange(string[] brokenValue)
        {
            Type = brokenValue[1];
            DataType = brokenValue[2];
            CurrentValue = brokenValue[6];
            CurrentDescription = brokenValue[7];
            Option = brokenValue[5];

            AcceptedValues = new[] { brokenValue[3], brokenValue[4] };
        }

        /// <summary>
        /// Layout is capability, type, data type, an unstored field, current, description, then the
        /// list of values.
        /// </summary>
        void Other(string[] brokenValue)
        {
            List<string> tmpAcceptedValues = new List<string>();

            for (int i = 0; i < brokenValue.Length; i++)
            {
                switch (i)
                {
                    // Index 0 is the capability name, already known from the constructor argument.
                    // Index 3 is not stored; GetValueToSetCapability writes the list length in its
                    // place.
                    case 0: break;
                    case 3: break;
                    case 1:
                        Type = brokenValue[i];
                        break;
                    case 2:
                        DataType = brokenValue[i];
                        break;
                    case 4:
                        CurrentValue = brokenValue[i];
                        break;
                    case 5:
                        CurrentDescription = brokenValue[i];
                        break;
                    // Example: 'C,T,D,3,1,1,100,200,300' gives CurrentValue 1, CurrentDescription
                    // 1 and AcceptedValues [100,200,300].
                    default:
                        tmpAcceptedValues.Add(brokenValue[i]);
                        break;
                }
            }

            AcceptedValues = tmpAcceptedValues.ToArray();
        }
    }

    /// <summary>
    /// List of parsed capabilities looked up by CAP value; when more than one entry shares a CAP,
    /// lookups return the first one.
    /// </summary>
    public class CapabilityCollection : List<CapabilityEntity>
    {
        public void Add(CAP capability, string value, bool supported)
        {
            Add(new CapabilityEntity(capability, value, supported));
        }

        /// <summary>
        /// Builds the string used to set capability to value. twainCSToolkit is passed by ref but
        /// is not reassigned here.
        /// </summary>
        public string GetValueToSetCapability(CAP capability, string value, ref TWAINCSToolkit twainCSToolkit)
        {

            var valueGetting = this.Where(x => x.Capability == capability).Select(x => x).FirstOrDefault();
            // An unknown or unsupported capability yields only its name, with no value.
            if (valueGetting == null || !valueGetting.Supported) return capability.ToString();

            string dataToGet = capability.ToString();
            string dataToReturn = string.Empty;
            // MSG_GET receives the capability name in dataToGet, and the reply is read back from
            // the same ref string. If the call does not return SUCCESS, the stored entry is used
            // instead, and the assignments below then change that stored entry in place.
            if (twainCSToolkit.Send("DG_CONTROL", "DAT_CAPABILITY", "MSG_GET", ref dataToGet, ref dataToReturn) == TWRC.SUCCESS)
            {
                valueGetting = new CapabilityEntity(capability, dataToGet, true);
            }

            // -999999 marks 'not found', whether AcceptedValues is null or lacks value. The cast
            // to int? lets FirstOrDefault return null rather than 0 when nothing matches.
            int valueIndex = valueGetting.AcceptedValues == null ? -999999 : valueGetting.AcceptedValues
                .Select((obj, index) => new { obj, index })
                .Where(x => x.obj == value)
                .Select(x => (int?)x.index)
                .FirstOrDefault() ?? -999999;

            string returnValue = string.Empty;
            switch (valueGetting.Type)
            {
                case "TWON_RANGE":
                    // Range and one-value strings carry value as given, with no check against the
                    // bounds in AcceptedValues.
                    valueGetting.CurrentValue = value;
                    valueGetting.CurrentDescription = value;

                    // Example: bounds [1,10], option 1 and value '7' give
                    // 'C,TWON_RANGE,D,1,10,1,7,7', the same layout TwonRange parses.
                    returnValue = string.Join(",", new[] {
                        valueGetting.Capability.ToString(),
                        valueGetting.Type,
                        valueGetting.DataType,
                        string.Join(",", valueGetting.AcceptedValues),
                        valueGetting.Option,
                        valueGetting.CurrentValue,
                        valueGetting.CurrentDescription
                    });
                    break;
                case "TWON_ONEVALUE":
                    valueGetting.CurrentValue = value;
                    valueGetting.CurrentDescription = value;

                    // Example: value '2' gives 'C,TWON_ONEVALUE,D,2', matching what TwonOneValue
                    // reads.
                    returnValue = string.Join(",", new[] {
                        valueGetting.Capability.ToString(),
                        valueGetting.Type,
                        valueGetting.DataType,
                        valueGetting.CurrentValue
                    });
                    break;
                default:
                    // Other containers store the position of value in the list when it is found,
                    // and the text itself otherwise. With [100,200,300], '200' becomes 1 and '250'
                    // stays 250.
                    valueGetting.CurrentValue = valueIndex == -999999 ? value : valueIndex.ToString();
                    valueGetting.CurrentDescription = valueIndex == -999999 ? value : valueIndex.ToString();

                    // The count slot that Other does not store is filled with
                    // AcceptedValues.Length. So '200' against [100,200,300] gives
                    // 'C,T,D,3,1,1,100,200,300'.
                    returnValue = string.Join(",", new object[] {
                        valueGetting.Capability.ToString(),
                        valueGetting.Type,
                        valueGetting.DataType,
                        valueGetting.AcceptedValues.Length,
                        valueGetting.CurrentValue,
                        valueGetting.CurrentDescription,
                        string.Join(",", valueGetting.AcceptedValues),
                    });

                    break;
            }

            return returnValue;
        }

        /// <summary>
        /// Returns the first entry for capability, or null when none is stored.
        /// </summary>
        public CapabilityEntity Get(CAP capability)
        {
            return this.Where(x => x.Capability == capability).FirstOrDefault();
        }
    }

    /// <summary>
    /// One acquired image, from raw capture through its processed, thumbnail and cropped files. Its
    /// ID is what AcquiredFileCollection.Replace matches on.
    /// </summary>
    public class AcquiredFileEntity
    {
        /// <summary>
        /// identificador
        /// </summary>
        public System.Guid ID { get; set; }

        /// <summary>
        /// Id do documento ao qual a imagem pertence
        /// </summary>
        public string DocumentId { get; set; }

        /// <summary>
        /// Caminho da imagem após o tratamento
        /// </summary>
        public string FullPath { get; set; }

        /// <summary>
        /// Caminho da imagem não tratada (raw)
        /// </summary>
        [System.Obsolete("File no saved on temporary path any more", false)]
        public string NotTreatedImage { get; set; }

        /// <summary>
        /// Contains the raw image data
        /// </summary>
        public System.Drawing.Bitmap RawImage { get; set; }

        /// <summary>
        /// Nome da imagem
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Extensão da imagem tratada
        /// </summary>
        public string Extension { get; set; }

        /// <summary>
        /// Caminho da imagem tratada - tamanho thumbnail
        /// </summary>
        public string ThumbnailFullPath { get; set; }

        /// <summary>
        /// Caminho da imagem tratada - tamanho para OCR
        /// </summary>
        public string CroppedFullPath { get; set; }
        /// <summary>
        /// Tamanho da imagem após o tratamento
        /// </summary>
        public long Size { get; set; }

        /// <summary>
        /// Largura da imagem
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// Altura da imagem
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// Fonte de origem
        /// </summary>
        public string Source { get; set; }

        /// <summary>
        /// Código de barras principal reconhecido na imagem 
        /// (variável que será utilizada na breakpage por barcode)
        /// </summary>
        public string MainBarcode { get; set; }

        /// <summary>
        /// Código de barras XML identificado na imagem
        /// </summary>
        public string XmlBarcode { get; set; }

        /// <summary>
        /// Profundidade da cor na imagem tratada
        /// </summary>
        public int Bit { get; set; }

        /// <summary>
        /// Quantidade de páginas na imagem tratada (tiff)
        /// </summary>
        public int PageCount { get; set; }

        /// <summary>
        /// Verifica se os filtros foram aplicados na imagem
        /// </summary>
        public bool FilterApplied { get; set; }

        /// <summary>
        /// Verifica se na imagem foi encontrado código de barras
        /// </summary>
        public bool BarcodeRecognized { get; set; }

        /// <summary>
        /// Verifica se a imagem deve ser tratada
        /// </summary>
        public bool CanProcess { get; set; }

        /// <summary>
        /// Verifica se a imagem é de um arquivo importado
        /// </summary>

        public bool IsImported { get; set; }

        /// <summary>
        /// Variável de controle do código de barras de quebra interno, para quanto a imagem passar por Otimages o código de barras mude por ser quebra interna.
        /// </summary>
        public string BreakByBarcode { get; set; }

        /// <summary>
        /// Coverdetails json string
        /// </summary>
        public object CoverDetails { get; set; }

        /// <summary>
        /// Cover document id
        /// </summary>
        public long? CoverDocucmentId { get; set; }

        /// <summary>
        /// Cover batch id
        /// </summary>
        public long? CoverBatchId { get; set; }

        /// <summary>
        /// Input Order
        /// </summary>
        public int InputOrder { get; set; }


        /// <summary>
        /// Leaves ID as Guid.Empty and the strings null; only the other constructors assign a new
        /// Guid.
        /// </summary>
        public AcquiredFileEntity()
        {
        }

        /// <summary>
        /// Starts an unprocessed image with empty paths and file details, zero counters, empty
        /// barcodes and IsImported false. UpdateFullPath or Update fills these in later.
        /// </summary>
        public AcquiredFileEntity(
            string documentId,
            int width,
            int height,
            string source,
            string notTreatedImage,
            bool canProcess,
            int inputOrder
            )
        {
            this.ID = System.Guid.NewGuid();
            this.DocumentId = documentId;
            this.FullPath = null;
            this.FileName = null;
            this.Extension = null;
            this.ThumbnailFullPath = null;
            this.Size = 0;
            this.Width = width;
            this.Height = height;
            this.Source = source;
            this.Bit = 0;
            this.MainBarcode = string.Empty;
            this.XmlBarcode = string.Empty;
            this.PageCount = 0;
            this.FilterApplied = false;
            this.BarcodeRecognized = false;
            this.NotTreatedImage = notTreatedImage;
            this.CanProcess = canProcess;
            this.IsImported = false;
            this.BreakByBarcode = string.Empty;
            this.InputOrder = inputOrder;
        }

        /// <summary>
        /// This method is used to have the rawImage variable filled in the constructor.
        /// This is made with the goal of use the variable to process the image, and prevent any filesystem acession penalty
        /// </summary>
        public AcquiredFileEntity(
            string documentId,
            int width,
            int height,
            string source,
            string notTreatedImage,
            bool canProcess,
            int inputOrder,
            System.Drawing.Bitmap rawImage
            )
        {
            // Same initial state as the constructor without rawImage, plus the bitmap, which the
            // entity holds by reference.
            this.ID = System.Guid.NewGuid();
            this.DocumentId = documentId;
            this.FullPath = null;
            this.FileName = null;
            this.Extension = null;
            this.ThumbnailFullPath = null;
            this.Size = 0;
            this.Width = width;
            this.Height = height;
            this.Source = source;
            this.Bit = 0;
            this.MainBarcode = string.Empty;
            this.XmlBarcode = string.Empty;
            this.PageCount = 0;
            this.FilterApplied = false;
            this.BarcodeRecognized = false;
            this.NotTreatedImage = notTreatedImage;
            this.CanProcess = canProcess;
            this.IsImported = false;
            this.BreakByBarcode = string.Empty;
            this.InputOrder = inputOrder;
            this.RawImage = rawImage;
        }

        /// <summary>
        /// Same initial state as the first constructor, except that IsImported comes from the
        /// caller. Note that isImported comes before inputOrder in the argument list.
        /// </summary>
        public AcquiredFileEntity(
            string documentId,
            int width,
            int height,
            string source,
            string notTreatedImage,
            bool canProcess,
            bool isImported,
            int inputOrder
            )
        {
            this.ID = System.Guid.NewGuid();
            this.DocumentId = documentId;
            this.FullPath = null;
            this.FileName = null;
            this.Extension = null;
            this.ThumbnailFullPath = null;
            this.Size = 0;
            this.Width = width;
            this.Height = height;
            this.Source = source;
            this.Bit = 0;
            this.MainBarcode = string.Empty;
            this.XmlBarcode = string.Empty;
            this.PageCount = 0;
            this.FilterApplied = false;
            this.BarcodeRecognized = false;
            this.NotTreatedImage = notTreatedImage;
            this.CanProcess = canProcess;
            this.IsImported = isImported;
            this.BreakByBarcode = string.Empty;
            this.InputOrder = inputOrder;
        }

        /// <summary>
        /// Builds a fully described image. BreakByBarcode starts as mainBarcode, IsImported stays
        /// false and RawImage stays null.
        /// </summary>
        public AcquiredFileEntity(string documentId,
            string fullPath,
            string fileName,
            string extension,
            string thumbnailFullPath,
            long size,
            int width,
            int height,
            string source,
            int bit,
            string mainBarcode,
            string xmlBarcode,
            int pageCount,
            bool filterApplied,
            bool barcodeRecognized,
            string notTreatedImage,
            bool canProcess,
            int inputOrder)
        {
            this.ID = System.Guid.NewGuid();
            this.DocumentId = documentId;
            this.FullPath = fullPath;
            this.FileName = fileName;
            this.Extension = extension;
            this.ThumbnailFullPath = thumbnailFullPath;
            this.Size = size;
            this.Width = width;
            this.Height = height;
            this.Source = source;
            this.Bit = bit;
            this.MainBarcode = mainBarcode;
            this.XmlBarcode = xmlBarcode;
            this.PageCount = pageCount;
            this.FilterApplied = filterApplied;
            this.BarcodeRecognized = barcodeRecognized;
            this.NotTreatedImage = notTreatedImage;
            this.CanProcess = canProcess;
            this.BreakByBarcode = mainBarcode;
            this.InputOrder = inputOrder;
        }

        /// <summary>
        /// Records the result of processing on disk and leaves every other field as it was.
        /// </summary>
        public void UpdateFullPath(string fullPath, string fileName, long size, bool filterApplied)
        {
            this.FullPath = fullPath;
            this.FileName = fileName;
            this.Size = size;
            this.FilterApplied = filterApplied;
        }

        /// <summary>
        /// Overwrites the image details but keeps ID, InputOrder, IsImported, NotTreatedImage,
        /// RawImage, CroppedFullPath and the cover fields, so an entry can be refreshed without
        /// losing its identity.
        /// </summary>
        public void Update(string documentId,
            string fullPath,
            string fileName,
            string extension,
            string thumbnailFullPath,
            long size,
            int width,
            int height,
            string source,
            int bit,
            string mainBarcode,
            string xmlBarcode,
            int pageCount,
            bool filterApplied,
            bool barcodeRecognized,
            bool canProcess)
        {
            this.DocumentId = documentId;
            this.FullPath = fullPath;
            this.FileName = fileName;
            this.Extension = extension;
            this.ThumbnailFullPath = thumbnailFullPath;
            this.Size = size;
            this.Width = width;
            this.Height = height;
            this.Source = source;
            this.Bit = bit;
            this.MainBarcode = mainBarcode;
            this.XmlBarcode = xmlBarcode;
            this.PageCount = pageCount;
            this.FilterApplied = filterApplied;
            this.BarcodeRecognized = barcodeRecognized;
            this.CanProcess = canProcess;

            // BreakByBarcode keeps its earlier value when the new main barcode is null or empty,
            // so a barcode found once survives a later pass that finds none.
            if (!string.IsNullOrEmpty(mainBarcode))
            {
                this.BreakByBarcode = mainBarcode;
            }
        }
    }

    /// <summary>
    /// List of acquired images with extra methods to add an entry from field values, append another
    /// collection, or swap entries by ID.
    /// </summary>
    public class AcquiredFileCollection : List<AcquiredFileEntity>
    {
        public void Add(string documentId,
            string fullPath,
            string fileName,
            string extension,
            string thumbnailFullPath,
            long size,
            int width,
            int height,
            string source,
            int bit,
            string mainBarcode,
            string xmlBarcode,
            int pageCount,
            bool filterApplied,
            bool barcodeRecognized,
            string notTreatedImage,
            bool canProcess,
            int inputOrder)
        {
            this.Add(new AcquiredFileEntity(documentId,
                fullPath,
                fileName,
                extension,
                thumbnailFullPath,
                size,
                width,
                height,
                source,
                bit,
                mainBarcode,
                xmlBarcode,
                pageCount,
                filterApplied,
                barcodeRecognized,
                notTreatedImage,
                canProcess,
                inputOrder));
        }

        /// <summary>
        /// Appends entries in the other collection's order. The entries are shared, not copied, so
        /// changes to one show up in both collections.
        /// </summary>
        public void Add(AcquiredFileCollection newFilesCollection)
        {
            this.AddRange(newFilesCollection);
        }

        /// <summary>
        /// Moves newItem, which must already be in the list, into oldItem's position and drops its
        /// earlier slot. Both IDs must be present, since FindIndex returns -1 otherwise and the
        /// indexer or RemoveAt throws. Example: Replace(A,C) on [A,B,C] gives [C,B,C], then
        /// RemoveAt(2) leaves [C,B].
        /// </summary>
        public void Replace(AcquiredFileEntity oldItem, AcquiredFileEntity newItem)
        {
            var oldIndex = this.FindIndex(x => x.ID == oldItem.ID);
            var newIndex = this.FindIndex(x => x.ID == newItem.ID);

            // Both indexes are taken before either change, so the assignment must come first;
            // removing first would shift oldIndex whenever newIndex is smaller. For example,
            // Replace(C,A) on [A,B,C] yields [B,A].
            this[oldIndex] = newItem;

            this.RemoveAt(newIndex);
        }
    }

    /// <summary>
    /// A filter setting made of an id, a type name, an on/off flag and optional extra settings as
    /// XML.
    /// </summary>
    public class FilterEntity
    {
        public int Id { get; set; }
        public string Type { get; set; }
        public bool Enable { get; set; }
        public XElement AdditionalSetting { get; set; }

        public FilterEntity()
        {
        }

        public FilterEntity(int id, string type, bool enable, XElement additionalSetting)
        {
            this.Id = id;
            this.Type = type;
            this.Enable = enable;
            this.AdditionalSetting = additionalSetting;
        }
    }

    public class FilterCollection : List<FilterEntity>
    {
        public void Add(int id, string type, bool enable, XElement additionalSetting)
        {
            this.Add(new FilterEntity(id, type, enable, additionalSetting));
        }
    }

    /// <summary>
    /// Capture settings as plain properties with no logic; any value not set stays false, 0 or
    /// null.
    /// </summary>
    public class SettingsEntity
    {
        public string ApplicationCode { get; set; }

        public bool AutoAcquire { get; set; }

        public int CheckOpenFile { get; set; }

        public string NewDocumentPath { get; set; }
        public bool AutoCreate { get; set; }

        public bool IdentificationAuto { get; set; }
        public bool IdentificationEnabled { get; set; }
        public string TypificationType { get; set; }
        public bool ShowConfirmation { get; set; }

        public string EndDocumentPath { get; set; }
        public bool AutoEnd { get; set; }

        public bool EndPerPage { get; set; }

        public bool FilePerPage { get; set; }

        public bool PreIndexEnabled { get; set; }

        public int PreIndexQueue { get; set; }

        public int PreIndexSituation { get; set; }

        public int PreIndexPendency { get; set; }
        public bool EndDocShowConfirmation { get; set; }

        public int ExistsDocQueue { get; set; }

        public int ExistsDocSituation { get; set; }

        public int ExistsDocPendency { get; set; }
        public bool DeleteShowConfirmation { get; set; }

        public bool DeleteOpenFileAuto { get; set; }


    }
}
