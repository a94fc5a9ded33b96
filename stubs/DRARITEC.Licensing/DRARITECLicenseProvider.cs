// Stands in for DRARITEC.Licensing, the licence check of DRARITEC's ImageMan (outside code, not in the tree).
// No licence exists here: every check refuses, so the code it gates keeps its unlicensed behaviour.
using System;
using System.ComponentModel;

namespace DRARITEC.Licensing
{
    public enum ImageManProductOptions
    {
        ImageManOCR
    }

    public class DRARITECLicenseProvider : LicenseProvider
    {
        public static string RegistrationKey { get; set; }

        public static bool IsLicensed(Type type, object instance, ImageManProductOptions option)
        {
            return false;
        }

        public static void CheckLicense(Type type, object instance, ImageManProductOptions option)
        {
            throw new LicenseException(type, instance, "ImageMan " + option + " is not licensed.");
        }

        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            if (allowExceptions)
                throw new LicenseException(type, instance, "ImageMan is not licensed.");
            return null;
        }
    }
}
