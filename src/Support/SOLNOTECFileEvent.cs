/*
 * Plain holder for one reported file-system change. It carries the kind of change, the path in
 * full and relative form, its folder and name, and whether the entry is a directory. The old path
 * and name fields are shown by ToString only for renames. Unset fields stay null or false.
 */
namespace SOLNOTEC.Support
{
    public class SOLNOTECFileEvent
    {
        SOLNOTECFileChange change_;
        string fullPath_;
        string relativePath_;
        string folder_;
        string name_;
        bool isDirectory_;
        string oldFullPath_;
        string oldRelativePath_;
        string oldName_;

        public SOLNOTECFileEvent()
        {
        }

        public SOLNOTECFileChange change
        {
            get { return change_; }
            set { change_ = value; }
        }

        public string fullPath
        {
            get { return fullPath_; }
            set { fullPath_ = value; }
        }

        public string relativePath
        {
            get { return relativePath_; }
            set { relativePath_ = value; }
        }

        public string folder
        {
            get { return folder_; }
            set { folder_ = value; }
        }

        public string name
        {
            get { return name_; }
            set { name_ = value; }
        }

        public bool isDirectory
        {
            get { return isDirectory_; }
            set { isDirectory_ = value; }
        }

        public string oldFullPath
        {
            get { return oldFullPath_; }
            set { oldFullPath_ = value; }
        }

        public string oldRelativePath
        {
            get { return oldRelativePath_; }
            set { oldRelativePath_ = value; }
        }

        public string oldName
        {
            get { return oldName_; }
            set { oldName_ = value; }
        }

        public override string ToString()
        {
            // A rename shows both the old and the new relative path; any other change shows only
            // the current relative path.
            if (change == SOLNOTECFileChange.Renamed)
                return string.Format(str.ge(-111022175), change, oldRelativePath, relativePath);

            return string.Format(str.ge(-111087770), change, relativePath);
        }
    }
}
