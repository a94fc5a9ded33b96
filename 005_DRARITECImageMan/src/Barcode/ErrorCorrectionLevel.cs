namespace DRARITEC.ImageMan.Barcode.QRCode.Decoder
{
    // QR code error correction: about 7, 15, 25 and 30 per cent of the symbol may be lost
    public enum ErrorCorrectionLevel
    {
        L,
        M,
        Q,
        H
    }
}
