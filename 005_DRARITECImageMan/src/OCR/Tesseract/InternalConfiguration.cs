/*
 * Bundles numeric tuning values as plain read-write properties, each given a fixed default by the
 * constructor. The setters store any value they receive, with no range or sign checks. Callers can
 * therefore keep the defaults or replace any single value on its own; Engine creates one instance
 * with these defaults.
 */
namespace DRARITEC.ImageMan.OCR.Tesseract
{
    public class InternalConfiguration
    {
        /// <summary>
        /// Multipliers with defaults ordered FreqWord 1.0 &lt; GoodWord = GoodNumber 1.1 &lt;
        /// OkWord = NonWord 1.25 &lt; OkNumber 1.4 &lt; Garbage 1.5.
        /// </summary>
        private double _garbage;
        private double _okWord;
        private double _goodWord;
        private double _freqWord;
        private double _okNumber;
        private double _goodNumber;
        private double _nonWord;
        /// <summary>
        /// The two certainty defaults are negative (-0.5 per character, -2.5 outside the
        /// dictionary), and the reject offset is positive (1.0).
        /// </summary>
        private double _certaintyPerCharacter;
        private double _nonDictionaryCertainty;
        private double _rejectCertaintyOffset;
        /// <summary>
        /// Adaptive-match defaults are small fractions, with the great value (0.1) below the good
        /// one (0.125).
        /// </summary>
        private double _goodAdaptiveMatch;
        private double _greatAdaptiveMatch;
        /// <summary>
        /// Split defaults are 50 for good and 100 for ok.
        /// </summary>
        private double _goodSplit;
        private double _okSplit;
        /// <summary>
        /// Integer thresholds. Both adaptive ones default to 230, the same number as Engine's
        /// default Threshold. The outline minimums default to 6 points and an area of 2000.
        /// </summary>
        private int _reliableConfigThreshold;
        private int _adaptiveProtocolThreshold;
        private int _adaptiveFeatureThreshold;
        private int _minimumOutlinePoints;
        private int _minimumOutlineArea;
        private bool _tweaked;
        #region Constructor & Destructors
        /// <summary>
        /// Any property set afterwards overrides one of these defaults at a time, since no setter
        /// validates or links values.
        /// </summary>
        public InternalConfiguration() {
            _garbage = 1.5;
            _okWord = 1.25;
            _goodWord = 1.1;
            _freqWord = 1.0;
            _okNumber = 1.4;
            _goodNumber = 1.1;
            _nonWord = 1.25;
            _certaintyPerCharacter = -0.5;
            _nonDictionaryCertainty = -2.5;
            _rejectCertaintyOffset = 1.0;
            _goodAdaptiveMatch = 0.125;
            _greatAdaptiveMatch = 0.1;
            _goodSplit = 50;
            _okSplit = 100;
            _reliableConfigThreshold = 2;
            _adaptiveProtocolThreshold = 230;
            _adaptiveFeatureThreshold = 230;
            _minimumOutlinePoints = 6;
            _minimumOutlineArea = 2000;
            _tweaked = false;
        }
        #endregion
        #region Properties
        public double Garbage {
            get { return _garbage; }
            set { _garbage = value; }
        }
        public double OkWord {
            get { return _okWord; }
            set { _okWord = value; }
        }
        public double GoodWord {
            get { return _goodWord; }
            set { _goodWord = value; }
        }
        public double FreqWord {
            get { return _freqWord; }
            set { _freqWord = value; }
        }
        public double OkNumber {
            get { return _okNumber; }
            set { _okNumber = value; }
        }
        public double GoodNumber {
            get { return _goodNumber; }
            set { _goodNumber = value; }
        }
        public double NonWord {
            get { return _nonWord; }
            set { _nonWord = value; }
        }
        public double CertaintyPerCharacter {
            get { return _certaintyPerCharacter; }
            set { _certaintyPerCharacter = value; }
        }
        public double NonDictionaryCertainty {
            get { return _nonDictionaryCertainty; }
            set { _nonDictionaryCertainty = value; }
        }
        public double RejectCertaintyOffset {
            get { return _rejectCertaintyOffset; }
            set { _rejectCertaintyOffset = value; }
        }
        public double GoodAdaptiveMatch {
            get { return _goodAdaptiveMatch; }
            set { _goodAdaptiveMatch = value; }
        }
        public double GreatAdaptiveMatch {
            get { return _greatAdaptiveMatch; }
            set { _greatAdaptiveMatch = value; }
        }
        public double GoodSplit {
            get { return _goodSplit; }
            set { _goodSplit = value; }
        }
        public double OkSplit {
            get { return _okSplit; }
            set { _okSplit = value; }
        }
        public int ReliableConfigThreshold {
            get { return _reliableConfigThreshold; }
            set { _reliableConfigThreshold = value; }
        }
        public int AdaptiveProtocolThreshold {
            get { return _adaptiveProtocolThreshold; }
            set { _adaptiveProtocolThreshold = value; }
        }
        public int AdaptiveFeatureThreshold {
            get { return _adaptiveFeatureThreshold; }
            set { _adaptiveFeatureThreshold = value; }
        }
        public int MinimumOutlinePoints {
            get { return _minimumOutlinePoints; }
            set { _minimumOutlinePoints = value; }
        }
        public int MinimumOutlineArea {
            get { return _minimumOutlineArea; }
            set { _minimumOutlineArea = value; }
        }
        #endregion
    }
}
