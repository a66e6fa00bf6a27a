namespace SqlScripter.BusinessLogic
{
    using System.Collections.Generic;
    using System.IO;

    using SqlScripter.BusinessEntity;

    internal static class ServerReader
    {
        /// <summary>Adds the server described by folder\Server\ServerInfo.txt, "Key: Value" lines,
        /// to servers; with no such file none is added.</summary>
        public static void LoadData(string folder, List<Server> servers)
        {
            string fileName = folder + @"\Server\ServerInfo.txt";
            if (!File.Exists(fileName)) return;
            Server server = new Server();
            foreach (string line in FolderManager.ReadAllLines(fileName))
            {
                // Split at the first colon only, as ScriptMerger.GetKeyFromFile does; the first
                // value of a key is kept.
                string[] keyAndValue = line.Split(new char[] { ':' }, 2);
                if (keyAndValue.Length == 2 && !server.Info.ContainsKey(keyAndValue[0].Trim()))
                {
                    server.Info.Add(keyAndValue[0].Trim(), keyAndValue[1].Trim());
                }
            }
            servers.Add(server);
        }
    }
}
