namespace SqlScripter.BusinessEntity
{
    using System;
    using System.Collections.Generic;

    /// <summary>Represents a scripted server.</summary>
    internal class Server
    {
        /// <summary>Gets the server's information by key, i.e. ServerName, Version.</summary>
        public Dictionary<string, string> Info { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    }
}
