/*
 * Holds the settings and result collections of an OCR engine object: language, threshold, white
 * and black list strings, a tuning object, and the words and lines of a page. The constructor runs
 * the license check before setting any field and then installs defaults. The Words and Lines
 * collections are created once and exposed by reference, while OcrInfo copies the words into a
 * fresh list on each read.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Drawing.Imaging;
using DRARITEC.Licensing;
using DRARITEC.ImageMan.Ocr;



namespace DRARITEC.ImageMan.OCR.Tesseract
{
    [System.ComponentModel.LicenseProvider(typeof(DRARITECLicenseProvider))]
    public class Engine
    {
        private string _language;
        private int _threshold;
        private Words _words;
        private Lines _lines;
        private string _whiteList;
        private string _blackList;
        private bool _tweaked;
        private InternalConfiguration _internalConfiguration;

        #region Constructors & Destructors
        public Engine() {
            DRARITECLicenseProvider.CheckLicense(typeof(Engine), this, ImageManProductOptions.ImageManOCR);
            _language = "eng";
            _threshold = 230;
            _words = new Words();
            _lines = new Lines();
            _whiteList = "";
            _blackList = "";
            _tweaked = false;
            _internalConfiguration = new InternalConfiguration();
             
        }
        #endregion
        #region Properties
       
        public string Language {
            get { return _language; }
            set { _language = value; }
        }
        public string WhiteList {
            get { return _whiteList; }
            set { _whiteList = value; }
        }
        /// <summary>
        /// Each read builds a new List, so adding or removing items in it leaves WordsOnPage
        /// unchanged; the Word objects themselves are shared.
        /// </summary>
        public List<IOcrWord> OcrInfo
        {
            get 
            {
                List<IOcrWord> ret = new List<IOcrWord>();
                foreach (Word w in this._words)
                {
                    ret.Add(w);
                }

                return ret;
            }
        }
        
        public string BlackList {
            get { return _blackList; }
            set { _blackList = value; }
        }
       
        /// <summary>
        /// The setter replaces the whole tuning object, defaults included, with whatever instance
        /// it is given.
        /// </summary>
        public InternalConfiguration InternalConfiguration {
            get { return _internalConfiguration; }
            set { _internalConfiguration = value; }
        }
        public int Threshold {
            get { return _threshold; }
            set { _threshold = value; }
        }
        public Words WordsOnPage {
            get { return _words; }
        }
        public Lines LinesOnPage {
            get { return _lines; }
        }
        #endregion
    }
}
