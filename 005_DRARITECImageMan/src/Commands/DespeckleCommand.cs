/*
 * Holds the settings of the speck command: a maximum speck size and a process event handler. The
 * size is 3 unless the constructor or MaximumSpeckSize supplies another value. NewImage always
 * reports true.
 */
using DRARITEC.ImageMan;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Drawing.Imaging;

namespace DRARITEC.ImageMan.Commands
{
    public partial class DespeckleCommand : IProcessImage
    {
        private ProcessEventHandler _procEventHandler;
        private int _maxSpeckSize;                                    

        #region Properties
        /// <summary>
        /// Stores the size as given, with no range check, so zero or negative values are kept.
        /// </summary>
        public DespeckleCommand(int maxSpeckSize) {
            _maxSpeckSize = maxSpeckSize;
        }
        public DespeckleCommand() {
            _maxSpeckSize = 3;
        }
        public virtual bool NewImage {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return true; }
        }
        public int MaximumSpeckSize {
            get { return _maxSpeckSize; }
            set { _maxSpeckSize = value; }
        }
        public virtual ProcessEventHandler ProcessHandler {
            get { return _procEventHandler; }
            set { _procEventHandler = value; }
        }
        #endregion properties

    }
}
