/*
 * Reads one line from standard input and writes it, without a line terminator, to the file named
 * by the first argument, returning exit code 0 on success and 1 on any failure.
 */
using System;
using System.IO;
using System.Text;

namespace strtofile
{
    internal class Program
    {
        static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("错误：未提供文件路径。");
                return 1;
            }

            try
            {
                // Relative paths resolve against the current directory; a malformed path throws
                // here and reaches the general handler.
                string filePath = Path.GetFullPath(args[0]);

                // 手动设置标准输入流以使用系统默认编码
                Console.SetIn(new StreamReader(Console.OpenStandardInput(), Encoding.Default, false, 15360));

                // Only the first line is kept; at end of input this is null, which writes nothing
                // and leaves an empty file.
                string content = Console.ReadLine();

                // FileMode.Create truncates an existing file or creates a new one.
                using (FileStream fs = new FileStream(filePath, FileMode.Create))
                using (StreamWriter sw = new StreamWriter(fs, Encoding.Default))
                {
                    sw.Write(content);
                    sw.Flush();
                }
            }
            catch (FileNotFoundException ex)
            {
                // FileNotFoundException derives from IOException, so this handler must stay before
                // the IOException one.
                Console.WriteLine($"文件未找到错误: {ex.Message}");
                return 1;
            }
            catch (UnauthorizedAccessException ex)
            {
                Console.WriteLine($"访问权限错误: {ex.Message}");
                return 1;
            }
            catch (IOException ex)
            {
                Console.WriteLine($"IO错误: {ex.Message}");
                return 1;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"未知错误: {ex.Message}");
                return 1;
            }

            return 0;
        }
    }
}
