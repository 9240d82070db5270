// PLACEHOLDER owned by helper C: empty declarations so the whole tree compiles while it is written.
// The owner replaces each with the real type in its own file and deletes this file before it finishes.
namespace CommonMessageForms
{
    public class OneBtnForm { }
    public enum MSG_IMAGE_TYPE { }
}
