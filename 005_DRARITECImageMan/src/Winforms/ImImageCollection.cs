using System;
using System.Collections;

namespace DRARITEC.ImageMan.Winforms
{
    // The pages of a Viewer. With AutoDispose the collection disposes the images it drops.
    public class ImImageCollection : CollectionBase, IDisposable
    {
        private int _currentImageIndex;

        public bool AutoDispose { get; set; }

        public ImImage this[int index] {
            get { return (ImImage)List[index]; }
        }

        public int CurrentImageIndex {
            get { return _currentImageIndex; }
            set { _currentImageIndex = value; }
        }

        public ImImage CurrentImage {
            get { return (ImImage)List[_currentImageIndex]; }
            set {
                ImImage old = (ImImage)List[_currentImageIndex];
                List[_currentImageIndex] = value;
                if (AutoDispose && !ReferenceEquals(old, value)) {
                    old.Dispose();
                }
            }
        }

        public int Add(ImImage image) {
            return List.Add(image);
        }

        // Runs a command on the current image: a command that makes a new image replaces it
        public void ProcessImage(IProcessImage command) {
            ImImage result = command.Process(CurrentImage);
            if (command.NewImage) {
                CurrentImage = result;
            }
        }

        protected override void OnClear() {
            Dispose();
            _currentImageIndex = 0;
        }

        public void Dispose() {
            if (AutoDispose) {
                foreach (ImImage image in List) {
                    image.Dispose();
                }
            }
        }
    }
}
