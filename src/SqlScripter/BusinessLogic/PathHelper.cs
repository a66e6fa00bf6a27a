namespace SqlScripter.BusinessLogic
{
    using System;

    internal static class PathHelper
    {
        /// <summary>Gets the first folder of a partial file name, i.e. "Tables" for
        /// "\Tables\dbo.[A].sql"; "" for a file directly in the database folder.</summary>
        public static string GetObjectType(string partialFileName)
        {
            string[] parts = partialFileName.Split(new char[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
            return parts.Length > 1 ? parts[0] : "";
        }
    }
}
