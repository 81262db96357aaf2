/*
 * Holds fixed identifier strings that the web hosting config uses to tag its quota group and its
 * three quota settings.
 */
namespace Minonex.Services.WebHosting
{
    public class GUIDs
    {
        public const string WebHosting = "A053B184-325C-4f0b-9F45-0A3E095667CE";
        public const string DiskSpace = "F0758450-3059-459e-8549-999EFD94A8E9";
        public const string Bandwidth = "E365F62C-76A1-4167-B08A-75443F8D488C";
        public const string NumUsers  = "B4317C72-E9F9-4954-8D26-BEBBC5F5D6F4";

    }
}
