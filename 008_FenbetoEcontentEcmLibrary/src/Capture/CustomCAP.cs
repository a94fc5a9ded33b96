namespace Fenbeto.Econtent.Ecm.Library.Capture
{
    // Capacidades TWAIN que o enum CAP do toolkit não traz
    public enum CustomCAP : ushort
    {
        ICAP_AUTOMATICDESKEW = 0x1151,
        ICAP_AUTOMATICROTATE = 0x1152
    }
}
