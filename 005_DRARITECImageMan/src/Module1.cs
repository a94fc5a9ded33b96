// Copy and release of the OCR engine's STRING handle (PTType.cs)
internal static class Module1
{
    internal static unsafe void lcc(STRING* self, STRING* other)
    {
        *self = *other;
    }

    internal static unsafe void lcd(STRING* self)
    {
        *self = default(STRING);
    }
}
