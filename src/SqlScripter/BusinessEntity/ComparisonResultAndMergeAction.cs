/*
 * Lists the possible outcomes of comparing imported and database files, and the merge actions
 * applied to them.
 */
namespace SqlScripter.BusinessEntity
{
    public enum ComparisonResult
    {
        /// <summary>
        /// Zero is the default value, so a result that was never set reads as None.
        /// </summary>
        None = 0,
        Equal,
        Similar,
        NotEqual,
        OnlyInImport,
        MissingInImport,
        Skipped,
    }

    public enum MergeAction
    {
        None, Delete, Ignore, AutoMerged, Conflict, Merged, Save, NoChange, CodeChanged, PortCode
    }
}
