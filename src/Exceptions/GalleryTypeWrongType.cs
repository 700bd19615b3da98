namespace Common.Exceptions {
    /// <summary>
    /// The gallery type that a gallery data file was expected to have.
    /// </summary>
    public enum GalleryTypeWrongType {
        System,
        User
    }
}
