namespace SqlScripter.BusinessEntity
{
    /// <summary>Represents a file operation.</summary>
    internal class FileOperation
    {
        /// <summary>Gets or sets the folder.</summary>
        public string Folder { get; set; }
        /// <summary>Gets the partial name of the file.</summary>
        public string PartialFileName { get; set; }
        /// <summary>Gets the content.</summary>
        public byte[] Content { get; set; }
        /// <summary>Gets or sets a value indicating whether to delete the file.</summary>
        public bool DeleteFile { get; set; }
    }
}
