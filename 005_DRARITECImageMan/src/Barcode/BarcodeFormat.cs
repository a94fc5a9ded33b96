namespace DRARITEC.ImageMan.Barcode
{
    // The last three are the encoder's spellings of QRCode, Code128 and Code39Extended
    public enum BarcodeFormat
    {
        Codabar,
        Code128,
        Code128A,
        Code128B,
        Code128C,
        Code39,
        Code39Extended,
        Code93,
        EAN13,
        EAN8,
        Interleaved2of5,
        ITF14,
        Standard2of5,
        UPCSupplemental2Digit,
        UPCSupplemental5Digit,
        UPCA,
        UPCE,
        QRCode,
        PDF417,
        DataMatrix,
        Aztec,
        QR,
        CODE_128,
        CODE_39_Extended
    }

    internal static class Formats
    {
        // The ZXing symbology that reads and writes a format (null: none does, e.g. Standard 2 of 5)
        internal static ZXing.BarcodeFormat? ToZXing(BarcodeFormat format)
        {
            switch (format)
            {
                case BarcodeFormat.Codabar: return ZXing.BarcodeFormat.CODABAR;
                case BarcodeFormat.Code128:
                case BarcodeFormat.Code128A:
                case BarcodeFormat.Code128B:
                case BarcodeFormat.Code128C:
                case BarcodeFormat.CODE_128: return ZXing.BarcodeFormat.CODE_128;
                case BarcodeFormat.Code39:
                case BarcodeFormat.Code39Extended:
                case BarcodeFormat.CODE_39_Extended: return ZXing.BarcodeFormat.CODE_39;
                case BarcodeFormat.Code93: return ZXing.BarcodeFormat.CODE_93;
                case BarcodeFormat.EAN13: return ZXing.BarcodeFormat.EAN_13;
                case BarcodeFormat.EAN8: return ZXing.BarcodeFormat.EAN_8;
                case BarcodeFormat.Interleaved2of5:
                case BarcodeFormat.ITF14: return ZXing.BarcodeFormat.ITF;
                case BarcodeFormat.UPCSupplemental2Digit:
                case BarcodeFormat.UPCSupplemental5Digit: return ZXing.BarcodeFormat.UPC_EAN_EXTENSION;
                case BarcodeFormat.UPCA: return ZXing.BarcodeFormat.UPC_A;
                case BarcodeFormat.UPCE: return ZXing.BarcodeFormat.UPC_E;
                case BarcodeFormat.QRCode:
                case BarcodeFormat.QR: return ZXing.BarcodeFormat.QR_CODE;
                case BarcodeFormat.PDF417: return ZXing.BarcodeFormat.PDF_417;
                case BarcodeFormat.DataMatrix: return ZXing.BarcodeFormat.DATA_MATRIX;
                case BarcodeFormat.Aztec: return ZXing.BarcodeFormat.AZTEC;
            }
            return null;
        }
    }
}
