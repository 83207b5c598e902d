/*
 * Turns a file-list reply into the listed path plus lists of folder and file names, walking the
 * data nodes that my_xml_data_nodes holds after the base constructor.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;

namespace Smp2Commands
{
    public class ReplyFileList : ReplyResult
    {
        private const string PATH_TAG = "path";
        private const string FOLDER_TAG = "folder";
        private const string FILE_TAG = "file";

        protected string my_listed_path;
        protected List<string> my_files;
        protected List<string> my_folders;

        public List<string> files { get { return my_files; } }
        public List<string> folders { get { return my_folders; } }
        public string listed_path { get { return my_listed_path; } }

        internal ReplyFileList(XmlReply xml_reply)
            : base(xml_reply)
        {
            // The lists are created before the type check, so files and folders are empty rather
            // than null when the reply does not match.
            my_files = new List<string>();
            my_folders = new List<string>();

            if (is_result_reply && XmlMatchesReplyType(my_xml_doc, GetType()))
            {
                foreach (XmlNode result in this.my_xml_data_nodes)
                {
                    switch (result.Name)
                    {
                        case PATH_TAG:
                            my_listed_path = result.InnerText;
                            break;
                        case FOLDER_TAG:
                            my_folders.Add(result.InnerText);
                            break;
                        case FILE_TAG:
                            // A file entry is an element with a name child, and only that child's
                            // text is kept.
                            my_files.Add(result.SelectNodes("name")[0].InnerText);
                            break;
                    }
                }
            }
        }
    }
}
