/*
 * Describes one spreadsheet: the local name that sets its file path, and the remote id that goes
 * into the export url.
 */
namespace MIVEFEN.GoogleDriveAccess
{
    public class TSVFile
    {
        public string internalName;
        public string fileId;
        public TSVFileMetadata metadata = new TSVFileMetadata();

        public TSVFile(string internalName, string fileId)
        {
            this.internalName = internalName;
            this.fileId = fileId;
        }

        /// <summary>
        /// Returns the local name, so logs and string formatting show it.
        /// </summary>
        public override string ToString()
        {
            return internalName;
        }
    }
}
