/*
 * Shows a Windows file or folder picker configured by command-line flags, writes the chosen paths
 * to a text file and reports progress on the console with bracketed tags. Main reads the flags
 * through getargs, checks the start folder and output path with isFilepath, turns the bracket
 * filter syntax into a dialog filter string, then opens either an OpenFileDialog or a
 * CommonOpenFileDialog folder picker. Selected paths are joined with "/" and written with a
 * trailing CRLF, and isValidPath only adds a warning afterwards. Each outcome ends in exit or
 * help, which terminate the process.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Text;
using Microsoft.WindowsAPICodePack.Dialogs;

namespace filedialog
{
    internal class Program
    {   
        /// <summary>
        /// Windows Forms and shell common dialogs need a single-threaded apartment, which this
        /// attribute gives the main thread.
        /// </summary>
        [STAThread]static void Main(string[] args)
        {
            string target = "";
            string quantity = "";
            bool allowMultiselect = false;
            string quantity_info = "";
            string startfolder = "";
            string filter = "";
            bool filteringRequired = false;
            string outputtxt = "";
            string title = "";


            getargs(args,ref target,ref quantity,ref startfolder,ref filter,ref outputtxt,ref title);


            // help ends the process, so an absent or unknown target stops here. Any quantity other
            // than "m", including none, leaves single selection.
            if (target != "file" && target != "folder") { help(); }
            if (quantity == "m") { allowMultiselect = true;quantity_info = " (可多选) "; }
            // An empty or unparsable start folder falls back to the current directory with a
            // warning. A parsable path that is not an existing directory falls back without one.
            if (isFilepath(startfolder))
            {
                startfolder = Path.GetFullPath(startfolder);
                if (!Directory.Exists(startfolder)) { startfolder = Directory.GetCurrentDirectory(); }
            }
            else
            {
                Console.WriteLine("[Warn]Startfolder_path_error");
                startfolder = Directory.GetCurrentDirectory();
            }
            // Only the parent directory of the output file must exist. The file itself is created
            // or overwritten later by WriteAllText.
            if (isFilepath(outputtxt))
            {
                outputtxt = Path.GetFullPath(outputtxt);
                if (!Directory.Exists(Path.GetDirectoryName(outputtxt))) 
                { 
                    Console.WriteLine("[Error]Output_file_path_error"); 
                    exit(1); 
                }
            }
            else
            {
                Console.WriteLine("[Error]Output_file_path_error"); 
                exit(1);
            }
            // Example: "[img][bin][*]" loses "[*]", sets filteringRequired, and becomes
            // "*.img;*.bin;". An empty filter also sets the flag, so the all-files entry is still
            // offered.
            if (filter.Contains("[*]")) { filter = filter.Replace("[*]", "");filteringRequired = true; }
            if (filter == "") { filteringRequired = true; }
            else { filter = filter.Replace("[", "*.").Replace("]", ";"); }
            if (target == "file")
            {
                OpenFileDialog openFileDlg = new OpenFileDialog();
                if (title == "")
                {
                    openFileDlg.Title = "请选择文件" + quantity_info + ": " + filter;
                }
                else
                {
                    openFileDlg.Title = title;
                }
                openFileDlg.Multiselect = allowMultiselect;
                openFileDlg.InitialDirectory = startfolder;
                openFileDlg.RestoreDirectory = true;
                // Builds a description|pattern pair, for example "请选择: *.img;|*.img;|", to which
                // the all-files pair may be appended.
                if (filter != "") { filter = "请选择: " + filter + "|" + filter + "|"; }
                if (filteringRequired) { filter = filter + "所有文件|*.*"; }
                // The filter is never empty here, because an empty one always gets the all-files
                // pair. A trailing "|" remains only when no all-files pair was added, and the
                // dialog filter string must not end with one.
                if (filter.Substring(filter.Length - 1, 1) == "|") { filter = filter.Substring(0, filter.Length - 1); }
                openFileDlg.Filter = filter; 
                Console.WriteLine("[Info]Waiting_for_user_selection");
                if (openFileDlg.ShowDialog() == DialogResult.OK)
                {
                    string Multifiles = "";
                    int index = 0;
                    // Each selected name is followed by "/". The dialog returned OK, so at least
                    // one name exists, and the last "/" is stripped below.
                    while (index <= openFileDlg.FileNames.Length - 1)
                    {
                        Multifiles = Multifiles + openFileDlg.FileNames[index] + "/";
                        index = index + 1;
                    }
                    if (Multifiles.Substring(Multifiles.Length - 1, 1) == "/") { Multifiles = Multifiles.Substring(0, Multifiles.Length-1); }
                    File.WriteAllText(outputtxt, Multifiles + "\r\n", Encoding.Default);
                    // The output file is already written, so this check only warns about spaces,
                    // commas, parentheses or carets.
                    if (!isValidPath(Multifiles))
                    {
                        Console.WriteLine("[Warn]Special_character_found");
                    }
                    Console.WriteLine("[Number]" + openFileDlg.FileNames.Length.ToString());
                    exit(0);
                }
                else
                {
                    Console.WriteLine("[Error]Nothing_is_selected");
                    exit(1);
                }
            }
            // The filter is not used in this branch. IsFolderPicker turns the common dialog into a
            // folder selector.
            if (target == "folder")
            {
                CommonOpenFileDialog dialog = new CommonOpenFileDialog();
                if (title == "")
                {
                    dialog.Title = "请选择文件夹" + quantity_info;
                }
                else
                {
                    dialog.Title = title;
                }
                dialog.IsFolderPicker = true;
                dialog.Multiselect = allowMultiselect;
                dialog.InitialDirectory = startfolder;
                dialog.RestoreDirectory = true;
                Console.WriteLine("[Info]Waiting_for_user_selection");
                if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
                {
                    string Multifolders = "";
                    int index = 0;
                    // index counts the folders, and that count is reported on the [Number] line.
                    foreach (string folderPath in dialog.FileNames)
                    {
                        Multifolders = Multifolders + folderPath + "/";
                        index = index + 1;
                    }
                    if (Multifolders.Substring(Multifolders.Length - 1, 1) == "/") { Multifolders = Multifolders.Substring(0,Multifolders.Length-1); }
                    File.WriteAllText(outputtxt, Multifolders + "\r\n", Encoding.Default);
                    if (!isValidPath(Multifolders))
                    {
                        Console.WriteLine("[Warn]Special_character_found");
                    }
                    Console.WriteLine("[Number]" + index.ToString());
                    exit(0);
                }
                else
                {
                    Console.WriteLine("[Error]Nothing_is_selected");
                    exit(1);
                }
            }
            // target was already limited to "file" or "folder", and both branches above exit, so
            // this is a final fallback to the usage text.
            help();
        }

        /// <summary>
        /// Scans adjacent pairs and treats each argument as the value of the flag before it. For
        /// example, ["-t","file","-q","m"] sets target to "file" and quantity to "m". A repeated
        /// flag keeps its last value, unknown flags are ignored, and a flag in last place with no
        /// value has no effect.
        /// </summary>
        private static void getargs(string[] args, ref string target, ref string quantity,ref string startfolder,ref string filter,ref string outputtxt,ref string title)
        {
            int i = 1;
            while (i < args.Length)
            {
                if (args[i-1] == "-t") { target = args[i]; }
                if (args[i-1] == "-q") { quantity = args[i]; }
                if (args[i-1] == "-s") { startfolder = args[i]; }
                if (args[i-1] == "-f") { filter = args[i]; }
                if (args[i-1] == "-o") { outputtxt = args[i]; }
                if (args[i-1] == "-i") { title = args[i]; }
                i = i + 1;
            }
        }

        /// <summary>
        /// An empty path, or one for which GetFullPath throws ArgumentException, gives false. Other
        /// exception types from GetFullPath are not caught here.
        /// </summary>
        internal static bool isFilepath(string path)
        {
            if (path == "") { return false; }
            try
            {
                Path.GetFullPath(path);
            }
            catch (ArgumentException)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false at the first space, comma, parenthesis or caret in the joined paths, and
        /// true otherwise.
        /// </summary>
        internal static bool isValidPath(string filepaths)
        {
            if (filepaths.Contains(" ")) { return false; }
            if (filepaths.Contains(",")) { return false; }
            if (filepaths.Contains("(")) { return false; }
            if (filepaths.Contains(")")) { return false; }
            if (filepaths.Contains("^")) { return false; }
            return true;
        }

        /// <summary>
        /// Prints the usage text and always ends the process with code 1, so callers never continue
        /// past it.
        /// </summary>
        internal static void help()
        {
            Console.WriteLine("[Error]Invalid_argument");
            Console.WriteLine("filedialog by 酷安@示例作者 2024.7.22-1");
            Console.WriteLine("简介:");
            Console.WriteLine("用于选择文件（夹）的命令行工具. 完全免费, 禁止倒卖.");
            Console.WriteLine("使用方法Usage:");
            Console.WriteLine("filedialog.exe -t [file folder]   //类型, 必填, 文件或文件夹");
            Console.WriteLine("               -q [s m]   //数目, 必填, 单选或多选");
            Console.WriteLine("               -o 输出文本文件路径   //必填");
            Console.WriteLine("               -s 起始文件夹路径   //可选, 默认为当前目录");
            Console.WriteLine("               -f [img][bin][*]...   //筛选器, 可选, 仅用于选择文件, 筛选指定扩展名的文件, 默认为选择任何文件, 设置筛选器为仅允许指定类型文件, 筛选器中加入[*]为筛选并同时允许选择任何文件");
            Console.WriteLine("               -i 标题   //可选, 不填将显示默认标题");
            exit(1);
        }
        /// <summary>
        /// Prints the exit tag before Environment.Exit, so every termination ends with the same
        /// console line.
        /// </summary>
        internal static void exit(int code)
        {
            Console.WriteLine("[Info]Exit");
            Environment.Exit(code);
        }
    }
}
