/*
 * Carries user preferences: a transmission path plus three display switches for the systray,
 * transmission and ShowConectivity. The constructor takes them positionally in that order, so
 * swapped boolean arguments at a call site still compile.
 */
namespace Fenbeto.EContent.Integration.Helper.Entities
{
    public class PreferenceEntity
    {
        public string TransmissionPath
        {
            get;
            set;
        }

        public bool ShowSystray
        {
            get;
            set;
        }

        public bool ShowTransmission
        {
            get;
            set;
        }

        public bool ShowConectivity
        {
            get;
            set;
        }

        public PreferenceEntity(string transmissionPath, bool showSystray, bool showTransmission, bool showConectivity)
        {
            this.TransmissionPath = transmissionPath;
            this.ShowSystray = showSystray;
            this.ShowTransmission = showTransmission;
            this.ShowConectivity = showConectivity;
        }
    }
}
