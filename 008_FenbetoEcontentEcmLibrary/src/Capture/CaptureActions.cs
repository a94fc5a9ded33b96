/*
 * Runs TWAIN scans for a document identifier and saves each transferred page as an acquired-file
 * entity in a temporary folder per day and per identifier. In batch mode it also queues filter and
 * barcode work for every page. The public acquisition methods copy their parameters into capture
 * fields, enable the data source through the TWAIN toolkit, then block on the unstarted
 * FinishAcquire task. The toolkit calls ReportImage for each page and once with a null bitmap at
 * the end, which disables the source and starts FinishAcquire to release the caller.
 * CreateControlTwain must run first, because it builds the toolkit with the window handle and the
 * form used to marshal callbacks.
 */
using DRARITEC.ImageMan;
using DRARITEC.ImageMan.Barcode;
using DRARITEC.ImageMan.Codecs;
using DRARITEC.ImageMan.Commands;
using DRARITEC.ImageMan.Twain;
using DRARITEC.Licensing;
using DRARITEC.ImageMan.Winforms;
using Newtonsoft.Json;
using Fenbeto.Econtent.Ecm.Library.BarcodeManager;
using Fenbeto.Econtent.Ecm.Library.BarcodeManager.Entities;
using static Fenbeto.Econtent.Ecm.Library.BarcodeManager.ImageProcessing;
using Fenbeto.Econtent.Ecm.Library.Capture.Entities;
using Fenbeto.Econtent.Ecm.Library.Capture.Helpers;
using Fenbeto.Security;
using SolraFen;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;
using TWAINWorkingGroup;
using TWAINWorkingGroupToolkit;

namespace Fenbeto.Econtent.Ecm.Library.Capture
{
    public partial class CaptureActions : IDisposable
    {
        #region private access

        /// <summary>
        /// TIFF codec and encoder parameters, filled by LoadSaveSettings only when fileExtension is
        /// "tif" or "tifr".
        /// </summary>
        private ImageCodecInfo tifCodecInfo;
        private EncoderParameters tifEncoderParameters;
        /// <summary>
        /// JPEG settings, filled by LoadSaveSettings only when fileExtension is "jpg"; a missing
        /// lossyQuality item leaves the compression at 0.
        /// </summary>
        private int jpgCompression;
        private bool isGrayScale;
        private ImageCodecInfo jpegImageCodecInfo;
        private EncoderParameters jpgEncoderParameters;
        /// <summary>
        /// Created during initialization after the license key is registered; Dispose releases it.
        /// </summary>
        private TwainControl twainControl;
        private TWAINCSToolkit twainToolKit;
        /// <summary>
        /// Picks the first field of the enable argument: true sends "1,0,&lt;handle&gt;", false
        /// sends "0,0,&lt;handle&gt;". AddPageWithoutFilters sets it to false whenever it applies
        /// scanner capabilities.
        /// </summary>
        private bool userInterfaceCapture;

        private DateTime startDate;
        /// <summary>
        /// Folder where ReportImage writes each page; each acquisition sets it to
        /// PathToSaveTemporarily plus the identifier.
        /// </summary>
        private string pathTempCapture;
        private string identifierCapture;
        /// <summary>
        /// Scanner alias, stamped on every entity and used to choose capability rows; SourceName
        /// turns null into an empty string.
        /// </summary>
        private string sourceCapture;
        /// <summary>
        /// Given to each new entity and then incremented, so entities record the order in which
        /// pages were transferred.
        /// </summary>
        private int InputOrder { get; set; }

        public CapabilityCollection capabilityCollection;
        /// <summary>
        /// Bit-depth command built by JustAcquire from bitsPixel, dither and palette, then handed
        /// to every queued filter task.
        /// </summary>
        private ModifyBitDepthCommand commandToSaveCapture;
        /// <summary>
        /// True when the import element's applyFilter attribute is "0"; passed to ApplyFilterTask
        /// with each page.
        /// </summary>
        private bool notApplyImportCapture;
        /// <summary>
        /// True when the settings have no barcodeSetting element or it has no barcode children; no
        /// barcode tasks are queued then.
        /// </summary>
        private bool notVerifyBarcodeCapture;
        private BarcodeArea barcodeAreaCapture;
        private Direction directionValueCapture;
        private List<BarcodeFormat> possibileFormatsCapture;
        private RulesCollection rulesCapture;
        private int factorCapture;
        private string directionCapture;
        private bool firstStopCapture;
        private int jumpStartCapture;
        private int jumpEndCapture;
        private int breakByFileQuantityCapture;
        private bool coverEnableCapture;
        /// <summary>
        /// Number of rules whose RuleException is false; it is 0 when barcodes are not verified.
        /// </summary>
        private int rulesExecptionCountCapture;

        /// <summary>
        /// Window handle appended to the enable argument; it is set once by CreateControlTwain.
        /// </summary>
        private IntPtr HandleForm;
        /// <summary>
        /// UI object from CreateControlTwain: ReportImage casts it to Form and RunInUiThread casts
        /// it to Control, so it must be a form.
        /// </summary>
        private object ObjectRun;
        /// <summary>
        /// Set to true by JustAcquire and to false by AddPageWithoutFilters; ReportImage queues
        /// filter and barcode tasks only when it is true.
        /// </summary>
        private bool acquireDefault;

        /// <summary>
        /// Every entity created by ReportImage is added here; InitPreviewIndexCapture reports its
        /// count.
        /// </summary>
        private AcquiredFileCollection AllFiles { get; set; }
        private AcquiredFileCollection discartedBarcodes { get; set; }
        /// <summary>
        /// ID of the last page stored by ReportImage. Callers reset it to Guid.Empty first, so an
        /// unchanged value means no page arrived.
        /// </summary>
        private Guid addedPage;

        private SelectScanner selectScanner { get; set; }
        /// <summary>
        /// Base temporary folder; PathToSaveTemporarily fills it lazily and always appends a date
        /// folder when read.
        /// </summary>
        private string _pathToSaveTemporarily = string.Empty;

        private ConnectUsers ConnectedUser { get; set; }

        private SelectFileForm SelectFile { get; set; }

        private SelectPrint selectPrint { get; set; }

        #endregion private access

        #region public access

        public XDocument XmlSetting { get; private set; }

        public System.Drawing.Imaging.ImageFormat imageFormat { get; set; }

        public int bitsPixel { get; set; }

        public DRARITEC.ImageMan.Commands.DitherOptions dither { get; set; }

        public DRARITEC.ImageMan.Commands.PaletteOptions palette { get; set; }

        public XElement saveFileAdditionalSetting { get; set; }

        public string fileExtension { get; set; }

        /// <summary>
        /// Leaves XmlSetting unset, yet JustAcquire and AddPageWithoutFilters read it, so settings
        /// must be loaded before either runs.
        /// </summary>
        public CaptureActions(bool imageManDebugOn)
        {
            InitializeCaptureActions(imageManDebugOn);
            discartedBarcodes = new AcquiredFileCollection();
        }

        /// <summary>
        /// Does the same setup as the other constructor, then loads the given settings XML.
        /// </summary>
        public CaptureActions(string xmlSetting, bool imageManDebugOn)
        {
            InitializeCaptureActions(imageManDebugOn);
            discartedBarcodes = new AcquiredFileCollection();
            LoadSettings(xmlSetting);
        }

        /// <summary>
        /// Order matters: ConnectedUser must exist before the log folders, which need its user
        /// directory, and twainControl must exist before optional logging is started on it.
        /// </summary>
        private void InitializeCaptureActions(bool imageManDebugOn)
        {
            ConnectedUser = new ConnectUsers();
            IniatilizeImageManControlsAndLicensies();
            InitializeLogFolders(imageManDebugOn);
            AllFiles = new AcquiredFileCollection();
        }

        /// <summary>
        /// Registers the library license key before creating the TwainControl, then sets the
        /// control's own key.
        /// </summary>
        private void IniatilizeImageManControlsAndLicensies()
        {
            DRARITECLicenseProvider.RegistrationKey = "<IMAGEMAN_REGISTRATION_KEY>";
            twainControl = new TwainControl();
            twainControl.RegistrationKey = "<TWAIN_CONTROL_REGISTRATION_KEY>";
        }

        /// <summary>
        /// The TWAIN log always goes to &lt;user directory&gt;\Log. The imaging control gets its
        /// own log under Log\ImageMan only when debugging is on.
        /// </summary>
        private void InitializeLogFolders(bool imageManDebugOn)
        {
            string userDirectory = ConnectedUser.GetDirectoryUser(false);
            string logPath = Path.Combine(userDirectory, "Log");
            Directory.CreateDirectory(logPath);
            TWAINWorkingGroup.Log.LogFolderPath = logPath;

            if (!imageManDebugOn)
                return;

            string imageManLogPath = Path.Combine(userDirectory, "Log", "ImageMan");
            Directory.CreateDirectory(imageManLogPath);
            twainControl.InitializeLogging(Path.Combine(imageManLogPath, "TwainControlLogging.log"));
        }

        /// <summary>
        /// Starts a batch scan and returns a JSON status once the source reports the end of
        /// transfer. Each page is saved by ReportImage and queued for filtering and, if enabled,
        /// barcode reading; the method does not wait for those queued tasks.
        /// </summary>
        public string JustAcquire(string identifier, int? pagesCount, int factor, string direction, 
            bool firstStop, int jumpStart, int jumpEnd, int breakByFileQuantity, bool coverEnable)
        {
            // Resets the per-run state and the task lists, so AcquireOne waits only on tasks from
            // this run.
            acquireDefault = true;
            StopProcessCapture = false;
            ProcessedFile = new List<Guid>();
            TaskQueueApplyList = new List<Task>();
            TaskQueueBarcodeList = new List<Task>();
            CountFilesBreakQuantity = 0;
            startDate = DateTime.Now;
            // For example, identifier "ABC" gives <base>\<yyyyMMdd>\ABC; the date folder comes
            // from PathToSaveTemporarily.
            pathTempCapture = Path.Combine(PathToSaveTemporarily, identifier);
            identifierCapture = identifier;
            CanceledUserInterface = false;
            factorCapture = factor;
            directionCapture = direction;
            firstStopCapture = firstStop;
            jumpStartCapture = jumpStart;
            jumpEndCapture = jumpEnd;
            breakByFileQuantityCapture = breakByFileQuantity;
            coverEnableCapture = coverEnable;
            try
            {
                var barcodeSettings = XmlSetting.Descendants("barcodeSetting").FirstOrDefault();
                // Barcode reading is skipped when there is no barcodeSetting element or it has no
                // barcode children.
                notVerifyBarcodeCapture = barcodeSettings == null || barcodeSettings.Descendants("barcode").Count() == 0;

                string framesChosenByCapture = null;
                XDocument searchParameters = null;
                possibileFormatsCapture = null;
                rulesCapture = null;
                rulesExecptionCountCapture = 0;
                // Defaults kept when barcodes are not verified; they are passed to nothing in that
                // case.
                barcodeAreaCapture = BarcodeArea.Quadrant_0_1_2_3;
                directionValueCapture = Direction.TopDown;

                if (notVerifyBarcodeCapture == false)
                {
                    // With barcodes enabled, the frames element and its choosenFrames attribute
                    // are required; if either is missing this throws, and the catch below wraps
                    // the error.
                    framesChosenByCapture = barcodeSettings.Descendants("frames").FirstOrDefault().Attribute("choosenFrames").Value;
                    barcodeAreaCapture = GetBarcodeArea(framesChosenByCapture);
                    directionValueCapture = GetDirection(direction);
                    // Re-parses the barcodeSetting element as its own document, so formats and
                    // rules are read from that subtree only.
                    searchParameters = XDocument.Parse(barcodeSettings.ToString());
                    possibileFormatsCapture = ImageProcessing.GetPossibleFormats(searchParameters);
                    rulesCapture = ImageProcessing.GetRules(searchParameters);
                    rulesExecptionCountCapture = rulesCapture.Where(x => x.RuleException == false).Count();
                }

                // An import element with an applyFilter attribute is required; "0" means no import
                // filter is applied.
                notApplyImportCapture = XmlSetting.Descendants("import").FirstOrDefault().Attribute("applyFilter").Value.Equals("0");
                commandToSaveCapture = new ModifyBitDepthCommand();
                commandToSaveCapture.BitDepth = bitsPixel;
                commandToSaveCapture.DitherOption = dither;
                commandToSaveCapture.PaletteOption = palette;

                if (Directory.Exists(pathTempCapture) == false)
                {
                    Directory.CreateDirectory(pathTempCapture);
                }

                // Take the file quantity that is in directory before start the Capture(Scanning), 
                // this quantity will be add with the break by file quantity that will happen while Capture(Scanning)
                CountFilesBreakQuantity = GetInitialCountBreakFile(identifier, breakByFileQuantity);
                string tempArg;
                string tempValue = "";
                // Created but not started; ReportImage starts it at the end of transfer or on an
                // error, and that is what releases the wait below.
                FinishAcquire = new Task(() => { });
                if (userInterfaceCapture)
                    tempArg = "1,0," + HandleForm.ToString();
                else
                    tempArg = "0,0," + HandleForm.ToString();
                // Status 0 is treated as a successful enable. Any other value skips the wait and
                // still returns success.
                int MSG_RESULT = (int)twainToolKit.Send("DG_CONTROL", "DAT_USERINTERFACE", "MSG_ENABLEDS", ref tempArg, ref tempValue);

                //Wait Until Capture was finished and apply task was also finish
                if (MSG_RESULT == 0 && FinishAcquire != null)
                    FinishAcquire.Wait(-1);
            }
            catch (Exception ex)
            {
                // Wraps the full text of the original exception, including its stack trace, into
                // the message of a new exception.
                throw new Exception(ex.ToString());
            }
            return JsonConvert.SerializeObject(new { status = "success" });
        }

        private int CapturePixelType { get; set; }

        public Entities.FilterCollection filters { get; set; }

        public int PixelType { get; set; }

        // Lista de IDs dos Documentos Processados
        public List<Guid> ProcessedFile { get; set; }

        private List<Task> TaskQueueApplyList { get; set; }

        private List<Task> TaskQueueBarcodeList { get; set; }

        private List<Task> TaskQueueReallocateFiles { get; set; }

        private List<string> IdentifiersXMLRestore { get; set; }

        private string BeforeIdentifier { get; set; }

        public bool StopProcessCapture { get; set; }

        private string ScannerSnapShot { get; set; }

        private bool isSnapShot { get; set; }

        private string SnapShotXML { get; set; }

        private Dictionary<int, string> DictionaySnapShotConfig { get; set; }

        public int CountFilesBreakQuantity { get; set; }

        /// <summary>
        /// Does nothing if a toolkit already exists, so the first handle and UI object stay in use
        /// for the life of the instance.
        /// </summary>
        public void CreateControlTwain(IntPtr handleForm, object objectRun)
        {
            // If exists return else create a new TWAINToolkit
            if (this.twainToolKit != null)
                return;

            HandleForm = handleForm;
            ObjectRun = objectRun;

            // Routes image callbacks to ReportImage and UI marshaling to RunInUiThread; toolkit
            // text output goes to WriteOutput, which discards it.
            twainToolKit = new TWAINCSToolkit(HandleForm, new TWAINCSToolkit.WriteOutputDelegate(WriteOutput),
                                          new TWAINCSToolkit.ReportImageDelegate(ReportImage), null,
                                          "FENBETO Brasil", "Orquestra ECM", "Systray App",
                                          4, 6,
                                          new string[] { "DF_APP2", "DG_CONTROL", "DG_IMAGE" },
                                          "USA", "Scanning...", "ENGLISH_USA",
                                          4, 6, false, true,
                                          new TWAINCSToolkit.RunInUiThreadDelegate(RunInUiThread), objectRun);

            // Marks the driver as online and then loads the capabilities from the new toolkit.
            HasDriveOnline = true;
            LoadCapabilities();
        }

        public string SourceName
        {
            get
            {
                if (String.IsNullOrEmpty(sourceCapture))
                    return String.Empty;
                return sourceCapture;
            }

        }

        /// <summary>
        /// The getter always appends today's yyyyMMdd folder, while the setter stores only the
        /// base. Setting "C:\Scan" makes it read back as C:\Scan\&lt;yyyyMMdd&gt;.
        /// </summary>
        public string PathToSaveTemporarily
        {
            get
            {
                if (String.IsNullOrEmpty(_pathToSaveTemporarily))
                {
                    _pathToSaveTemporarily = Path.Combine(ConnectedUser.GetDirectoryUser(false), "TempCapture");
                }
                return Path.Combine(_pathToSaveTemporarily, DateTime.Today.ToString("yyyyMMdd"));
            }
            set { _pathToSaveTemporarily = value; }
        }

        /// <summary>
        /// Equals the number of entities acquired so far, which is the index the next page will
        /// take.
        /// </summary>
        public int InitPreviewIndexCapture
        {
            get
            {
                return AllFiles.Count;
            }
        }

        public Task FinishAcquire { get; set; }

        public bool CanceledUserInterface { get; set; }

        public bool HasDriveOnline { get; set; }

        /// <summary>
        /// Only "tif", "tifr" and "jpg" are handled; any other extension leaves the codec fields
        /// unchanged.
        /// </summary>
        private void LoadSaveSettings()
        {
            switch (fileExtension)
            {
                case "tif":
                case "tifr":
                    tifCodecInfo = ImageCodecInfo.GetImageDecoders().Where(x => x.FormatID == ImageFormat.Tiff.Guid).Select(x => x).FirstOrDefault();
                    tifEncoderParameters = new EncoderParameters(2);
                    tifEncoderParameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.ColorDepth, bitsPixel);
                    tifEncoderParameters.Param[1] = new EncoderParameter(System.Drawing.Imaging.Encoder.Compression, GetTifCompressionEncoder(GetValueAdditionalSetting(saveFileAdditionalSetting, "compression")));
                    break;
                case "jpg":
                    // Reads the first item named lossyQuality, ignoring case; if there is none,
                    // FirstOrDefault yields 0.
                    jpgCompression = saveFileAdditionalSetting.Elements("item").Where(item => item.Attribute("name").Value.Equals("lossyQuality", StringComparison.CurrentCultureIgnoreCase))
                                                              .Select(item => int.Parse(item.Attribute("value").Value)).FirstOrDefault();

                    // grayScale counts as true only when its value is exactly "1"; a missing item
                    // yields false.
                    isGrayScale = saveFileAdditionalSetting.Elements("item").Where(item => item.Attribute("name").Value.Equals("grayScale", StringComparison.CurrentCultureIgnoreCase))
                                                              .Select(item => item.Attribute("value").Value == "1").FirstOrDefault();

                    jpegImageCodecInfo = ImageCodecInfo.GetImageDecoders().Where(x => x.FormatID == ImageFormat.Jpeg.Guid).Select(x => x).FirstOrDefault();
                    jpgEncoderParameters = new EncoderParameters(1);
                    jpgEncoderParameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Compression, jpgCompression);
                    break;
            }
        }

        private void WriteOutput(string output)
        {
        }

        /// <summary>
        /// Handles one toolkit callback per page, plus a final callback with a null bitmap. It
        /// always answers ENDXFER, including after errors.
        /// </summary>
        private TWAINCSToolkit.MSG ReportImage(string a_szTag, string a_szDg, string a_szDat, string a_szMsg, TWAINCSToolkit.STS a_sts, Bitmap a_bitmap, string a_szFile, string a_szTwimageinfo, byte[] a_abImage, int a_iImageOffset)
        {
            try
            {
                if ("ScanCallback: 003".Equals(a_szTag))
                    CanceledUserInterface = true;

                // When called off the UI thread, it posts the same call to the form without
                // waiting and returns at once. The page is then handled later on the UI thread.
                if (((Form)ObjectRun).InvokeRequired)
                {
                    ((Form)ObjectRun).BeginInvoke(new MethodInvoker(() => {
                        ReportImage(a_szTag, a_szDg, a_szDat, a_szMsg, a_sts, a_bitmap, a_szFile, a_szTwimageinfo, a_abImage, a_iImageOffset);
                    }));

                    return TWAINCSToolkit.MSG.ENDXFER;
                }

                // A null bitmap marks the end of transfer: the source is disabled and
                // FinishAcquire is started, but only if it has not been started, finished or
                // cancelled already.
                if (a_bitmap == null)
                {
                    if (this.twainToolKit != null)
                    {
                        string argValue = "0,0";
                        string argValue2 = "";
                        this.twainToolKit.Send("DG_CONTROL", "DAT_USERINTERFACE", "MSG_DISABLEDS", ref argValue, ref argValue2);
                        if (FinishAcquire != null && FinishAcquire.Status != TaskStatus.Running && !FinishAcquire.IsCompleted && !FinishAcquire.IsCanceled)
                            FinishAcquire.Start();
                    }
                    return TWAINCSToolkit.MSG.ENDXFER;
                }
                var taskToSaveEntity = new Task(() =>
                {
                    // The name follows the pattern file<MMddHHmmssfff>_<first 3 hex chars of a new
                    // GUID>.<extension>, so two pages in the same millisecond still get different
                    // names.
                    var fileOutput = string.Format("file{0}_{1}.{2}", DateTime.Now.ToString("MMddHHmmssfff"), Guid.NewGuid().ToString("N").Substring(0, 3), fileExtension);
                    var filePath = Path.Combine(pathTempCapture, fileOutput);
                    filePath = CheckFilename(filePath);

                    AcquiredFileEntity tempAcquiredFile = null;

                    // Create a AcquiredFile Entity
                    if (tempAcquiredFile == null)
                        tempAcquiredFile = new AcquiredFileEntity(identifierCapture, a_bitmap.Width, a_bitmap.Height, sourceCapture, filePath, true, InputOrder, a_bitmap);

                    // Stores the entity in the variable and increase the input order
                    AllFiles.Add(tempAcquiredFile);
                    // Incremented only after the entity is built, so the first page takes the
                    // starting order value.
                    InputOrder++;
                    addedPage = tempAcquiredFile.ID;

                    // Verify if is Constant Capture, will save the image without apply any change, 
                    // else will start apply file filters and read barcodes in other threads
                    if (acquireDefault)
                    {
                        // The ID is recorded before any filter runs, so ProcessedFile also lists
                        // pages whose filtering later fails.
                        ProcessedFile.Add(tempAcquiredFile.ID);
                        Task<AcquiredFileEntity> taskApply = Task.Run(() => {
                            ApplyFilterTask(tempAcquiredFile, commandToSaveCapture, notApplyImportCapture);
                            return tempAcquiredFile;
                        });
                        // Filtering runs on the thread pool, and the task is kept so callers such
                        // as AcquireOne can wait for it.
                        TaskQueueApplyList.Add(taskApply);

                        if (notVerifyBarcodeCapture == false)
                        {
                             TaskQueueBarcodeList.Add(Task.Run(() =>
                                        {
                                            // Blocking on the filter result makes barcodes read
                                            // only after this page's filter has finished.
                                            var reallocateEntity = taskApply.Result;
                                            NewReadBarcode(reallocateEntity, barcodeAreaCapture, directionValueCapture,
                                                                         possibileFormatsCapture, rulesCapture, factorCapture,
                                                                         firstStopCapture, jumpStartCapture, jumpEndCapture,
                                                                         rulesExecptionCountCapture, coverEnableCapture);
                                            // Drops this closure's reference to the entity once
                                            // the barcode read returns.
                                            reallocateEntity = null;
                                        })
                                    );
                        }
                    }
                }, TaskCreationOptions.DenyChildAttach);

                // The save runs synchronously, so the entity is in AllFiles and addedPage is set
                // before ENDXFER returns; only filtering and barcode reading run in the
                // background.
                if (taskToSaveEntity != null && taskToSaveEntity.Status != TaskStatus.Running && !taskToSaveEntity.IsCompleted && !taskToSaveEntity.IsCanceled)
                {
                    taskToSaveEntity.Start();
                    taskToSaveEntity.Wait(-1);
                }
                return TWAINCSToolkit.MSG.ENDXFER;
            }
            catch (Exception)
            {
                // Any failure still releases FinishAcquire, so a waiting acquisition method does
                // not block forever.
                if (FinishAcquire != null && FinishAcquire.Status != TaskStatus.Running && !FinishAcquire.IsCompleted && !FinishAcquire.IsCanceled)
                    FinishAcquire.Start();
                return TWAINCSToolkit.MSG.ENDXFER;
            }
        }

        /// <summary>
        /// Uses Invoke, which is synchronous, to rerun this method on the control's thread, so the
        /// action finishes before the caller goes on.
        /// </summary>
        public void RunInUiThread(object a_object, Action a_action)
        {
            Control control = (Control)a_object;
            if (control.InvokeRequired)
            {
                control.Invoke(new TWAINCSToolkit.RunInUiThreadDelegate(RunInUiThread), new object[] { a_object, a_action });
                return;
            }
            a_action();
        }

        /// <summary>
        /// Scans pages with no filters or barcode work, then encodes the last received page with
        /// the imaging library. It returns that page's entity as JSON, or null when enabling fails
        /// or no page arrives.
        /// </summary>
        public string AddPageWithoutFilters(string identifier, string scannerCapabilitiesJSon = "", string saveFilesJSON = "")
        {
            var tempAcquiredFileEntityCollection = new AcquiredFileCollection();

            var barcodeSettings = XmlSetting.Descendants("barcodeSetting").FirstOrDefault();

            if (string.IsNullOrEmpty(saveFilesJSON) == false)
            {
                // Only the first row of the save-file table is used; its format, extension, bit
                // depth, dither and palette replace the public properties.
                var saveFileSetting = JsonConvert.DeserializeObject<DataTable>(saveFilesJSON);
                imageFormat = GetImageFormat(Int32.Parse(saveFileSetting.Rows[0]["format"].ToString()));
                fileExtension = saveFileSetting.Rows[0]["extension"].ToString();
                bitsPixel = Int32.Parse(saveFileSetting.Rows[0]["bitsPixel"].ToString());
                dither = GetDither(Int32.Parse(saveFileSetting.Rows[0]["dither"].ToString()));
                palette = GetPalette(Int32.Parse(saveFileSetting.Rows[0]["palette"].ToString()));
            }

            if (string.IsNullOrEmpty(scannerCapabilitiesJSon) == false)
            {
                var scannerCapabilities = JsonConvert.DeserializeObject<DataTable>(scannerCapabilitiesJSon);
                // Picks the rows whose alias matches the current source, ignoring case; if none
                // match, it falls back to the rows aliased "DEFAULT".
                var capabilities = (from r in scannerCapabilities.AsEnumerable()
                                    where r["scannerAlias"].ToString().Equals(sourceCapture, StringComparison.CurrentCultureIgnoreCase)
                                    select r);

                if (capabilities.Count() == 0)
                    capabilities = (from r in scannerCapabilities.AsEnumerable()
                                    where r["scannerAlias"].ToString().Equals("DEFAULT", StringComparison.CurrentCultureIgnoreCase)
                                    select r);

                var capabilitieXml = new XElement("capabilities");
                foreach (var capability in capabilities)
                {
                    capabilitieXml.Add(new XElement("capabilitie",
                            new XAttribute("name", capability["name"].ToString()),
                            new XAttribute("value", capability["value"].ToString())));
                }

                userInterfaceCapture = false;
                // Applies the collected capability list with the driver UI off, since
                // userInterfaceCapture was just set to false.
                SetCapability(false, capabilitieXml, "1");
            }

            try
            {
                if (String.IsNullOrEmpty(fileExtension))
                    throw new Exception("File extension was not informed.");

                identifierCapture = identifier;

                pathTempCapture = Path.Combine(PathToSaveTemporarily, identifierCapture);
                if (Directory.Exists(pathTempCapture) == false)
                {
                    Directory.CreateDirectory(pathTempCapture);
                }

                // Turning off batch mode makes ReportImage only store each page, and resetting
                // addedPage lets the lookup below detect an empty scan.
                acquireDefault = false;
                addedPage = Guid.Empty;
                string tempArgument = "0,0," + HandleForm;
                string tempValue = "";

                FinishAcquire = new Task(() => { });
                int result = (int)twainToolKit.Send("DG_CONTROL", "DAT_USERINTERFACE", "MSG_ENABLEDS", ref tempArgument, ref tempValue);
                if (result == 0)
                {
                    //Wait Until Capture was finished and apply task was also finish
                    if (FinishAcquire != null)
                        FinishAcquire.Wait(-1);
                }
                else
                {
                    // A non-zero enable status returns null without waiting for a transfer.
                    return null;
                }

                // Get the last page scanned to execute the filter
                var acquiredFile = AllFiles.Where(x => x.ID == addedPage).Select(x => x).FirstOrDefault();
                if (acquiredFile == null)
                    return null;

                // The name has no random suffix, unlike the names ReportImage creates, so it
                // depends on millisecond timing alone.
                string filename = "file" + DateTime.Now.ToString("MMddHHmmssfff") + "." + fileExtension;
                string filePath = Path.Combine(pathTempCapture, filename);

                // Stays 0 except for TIFF, where it is read back from the saved file's frames.
                int pageCount = 0;

                Viewer view = new DRARITEC.ImageMan.Winforms.Viewer();
                view.Images.Add(new ImImage(acquiredFile.RawImage));

                // PDF is chosen by extension, while TIFF and JPEG are chosen by imageFormat, so
                // the extension check wins when both apply.
                if (fileExtension == "pdf")
                {
                    PdfEncoder encoderePDF = new DRARITEC.ImageMan.Codecs.PdfEncoder();
                    encoderePDF.Compression = GetPdfCompression(saveFileAdditionalSetting);
                    view.Save(filePath, encoderePDF);
                }
                else if (imageFormat == ImageFormat.Tiff)
                {
                    TifEncoder encode = new TifEncoder();
                    encode.FillOrder = GetTiffFillOrder(saveFileAdditionalSetting);
                    encode.Compression = GetTiffCompression(saveFileAdditionalSetting);
                    view.Save(filePath, encode);
                    using (Image image = Image.FromFile(filePath))
                    {
                        pageCount = image.GetFrameCount(new FrameDimension(image.FrameDimensionsList[0]));
                        image.Dispose();
                    }
                }
                else if (imageFormat == ImageFormat.Jpeg)
                {
                    // Smoothing and lossy quality default to 0 when their items are missing.
                    var smoothing = saveFileAdditionalSetting.Elements("item").Where(item => item.Attribute("name").Value.Equals("smoothing", StringComparison.CurrentCultureIgnoreCase))
                                                                    .Select(item => int.Parse(item.Attribute("value").Value)).FirstOrDefault();

                    var lossyQuality = saveFileAdditionalSetting.Elements("item").Where(item => item.Attribute("name").Value.Equals("lossyQuality", StringComparison.CurrentCultureIgnoreCase))
                                                              .Select(item => int.Parse(item.Attribute("value").Value)).FirstOrDefault();

                    JpgEncoder encode = new DRARITEC.ImageMan.Codecs.JpgEncoder();
                    encode.Smoothing = smoothing;
                    encode.LossyQuality = lossyQuality;
                    view.Save(filePath, encode);
                }

                // Refreshes the entity with the saved file's path, size, dimensions and page
                // count, so the returned JSON describes the encoded file, not the raw scan.
                acquiredFile.Update(identifier, filePath, filename, fileExtension, string.Empty, new FileInfo(filePath).Length, view.Images.CurrentImage.Width, view.Images.CurrentImage.Height, sourceCapture, bitsPixel, string.Empty, string.Empty, pageCount, true, true, true);

                tempAcquiredFileEntityCollection.Add(acquiredFile);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString());
            }
            // Exactly one entity is added on the success path, so any other count returns null.
            if (tempAcquiredFileEntityCollection.Count == 1)
                return JsonConvert.SerializeObject(tempAcquiredFileEntityCollection[0]);
            else
                return null;
        }

        /// <summary>
        /// The result of NewApplyFilter for the document ID is serialized as JSON; saveFilesJSON is
        /// not read here.
        /// </summary>
        public string JustApplyFilters(string documentId, string saveFilesJSON = "")
        {
            return JsonConvert.SerializeObject(NewApplyFilter(documentId));
        }

        // Digitaliza uma página (a captura limitada a 1) e a devolve depois dos filtros e da leitura de códigos
        public AcquiredFileEntity AcquireOne(string identifier, int? pagesCount, int factor, string direction,
            bool firstStop, int jumpStart, int jumpEnd, int breakByFileQuantity, bool coverEnable)
        {
            // Reset so that a run in which no page arrives returns null instead of an earlier
            // page.
            addedPage = Guid.Empty;
            JustAcquire(identifier, pagesCount, factor, direction, firstStop, jumpStart, jumpEnd, breakByFileQuantity, coverEnable);
            // JustAcquire does not wait for queued work, so this waits for every filter and
            // barcode task from this run before reading the entity.
            Task.WaitAll(TaskQueueApplyList.Concat(TaskQueueBarcodeList).ToArray());
            // Returns the page whose ID was stored last; if several pages were scanned, earlier
            // ones stay only in AllFiles.
            return AllFiles.FirstOrDefault(x => x.ID == addedPage);
        }

        /// <summary>
        /// Disables the data source if a toolkit was created, then disposes the TWAIN control and
        /// any scanner, file and print dialogs that exist.
        /// </summary>
        public void Dispose()
        {
            if (twainToolKit != null)
            {
                string argValue = "0,0", argValue2 = "";
                twainToolKit.Send("DG_CONTROL", "DAT_USERINTERFACE", "MSG_DISABLEDS", ref argValue, ref argValue2);
            }
            twainControl?.Dispose();
            selectScanner?.Dispose();
            SelectFile?.Dispose();
            selectPrint?.Dispose();
        }

        #endregion public access
    }
}
