// Stand-in for SignaturePad.Forms (package not served here): the image format the app asks the
// signature for; it only asks for PNG.
namespace SignaturePad.Forms
{
    public enum SignatureImageFormat
    {
        Png
    }
}
