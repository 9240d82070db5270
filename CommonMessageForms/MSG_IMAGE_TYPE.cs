namespace CommonMessageForms
{
    /// <summary>
    /// The icon a message box shows.
    /// </summary>
    public enum MSG_IMAGE_TYPE
    {
        Warning = 0,
        ERR,
    }
}
