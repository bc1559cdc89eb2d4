/*
 * Describes one remote file or directory: its parent directory, name, size and attribute string.
 * The fields can be filled from a fixed-column FTP listing line. The Name and ParentDirectory
 * setters turn null into an empty string.
 */
namespace JniorUpdateLibrary.FTP
{
    public class FtpFileInfo
    {
        public FtpFileInfo() { }
        public FtpFileInfo(string path)
        {
            ParentDirectory = path;
        }

        /// <summary>
        /// Reads fixed columns: the attributes from characters 0 to 9, the size from characters 30
        /// to 39 and the name from character 54 to the end. A shorter line throws
        /// ArgumentOutOfRangeException, and a size field that is not numeric throws
        /// FormatException.
        /// </summary>
        public void ParseFileString(string fileString)
        {
            Name = fileString.Substring(54);
            Size = int.Parse(fileString.Substring(30, 10));
            Attributes = fileString.Substring(0, 10);
        }

        private string m_parentDirectory = "";
        public string ParentDirectory { 
            get {
                return m_parentDirectory;
            }
            set
            {
                if (value == null) value = "";
                m_parentDirectory = value;
            }
        }
        private string _name;
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (value == null) value = "";
                _name = value;
            }
        }
        private int _size;
        public int Size
        {
            get
            {
                return _size;
            }
            set
            {
                _size = value;
            }
        }
        private string _attributes;
        public string Attributes
        {
            get
            {
                return _attributes;
            }
            set
            {
                _attributes = value;
            }
        }
        /// <summary>
        /// Requires Attributes to be set, for example by ParseFileString; otherwise indexing it
        /// throws.
        /// </summary>
        public bool IsDirectory()
        {
            return _attributes[0] == 'd';
        }

        /// <summary>
        /// Joins the two parts, for example "flash" and "utility.jnior" give "flash/utility.jnior".
        /// </summary>
        public override string ToString()
        {
            return ParentDirectory + "/" + Name;
        }
    }
}
