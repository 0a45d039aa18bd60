/*
 * Reads and writes task definitions as text files of key-dash-value lines, followed by a block of
 * start URLs framed by startPos-Begin and startPos-End. SaveTaskInfo writes a TaskInformation into
 * a tasks folder under defaultPath, which GetDefaultPath must fill first. ImportTaskInformation
 * reads such a file back line by line. Both report the problems they check for through the shared
 * static sendWrongMsg delegate, with a Spider.TaskManager prefix, and return null, false or a
 * partly filled task.
 */
using System;
using System.Text;
using System.IO;
using System.Collections;

namespace Spider
{
    /// <summary>
    /// 任务管理类，负责导入、生成、保存任务文件
    /// </summary>
    public class TaskManager
    {
        /// <summary>
        /// Starts as a relative folder name; SaveTaskInfo replaces it with the combined full path
        /// on its first call.
        /// </summary>
        private static string taskFolderName = "tasks";
        static string defaultPath;
        /// <summary>
        /// Shared by every static method here; it must be assigned before ImportTaskInformation
        /// hits a missing file or parse error, since those paths invoke it directly.
        /// </summary>
        public static WrongMsgHandler sendWrongMsg;

        public TaskManager()
        {
        }

        /// <summary>
        /// 根据任务文件名打开任务
        /// </summary>
        /// <param name="fileName">任务文件名</param>
        /// <returns>任务</returns>
        public static TaskInformation ImportTaskInformation(string fileName)
        {
            StreamReader sr;
            if (File.Exists(fileName))
            {
                // Encoding.Default matches the encoding SaveTaskInfo writes with, so non-ASCII
                // text round-trips under the same system code page.
                sr = new StreamReader(fileName, Encoding.Default);
            }
            else
            {
                WrongMsgArgs args = new WrongMsgArgs("Spider.TaskManager:不存在文件 " + fileName + ".ini");
                sendWrongMsg(null, args);
                return null;
            }
            TaskInformation taskInfo = new TaskInformation();
            try
            {
                string str = sr.ReadLine();
                while (str != null)
                {
                    // Splits on every dash and uses only the first two parts: "taskName-news"
                    // gives key taskName and value news, while "savePos-a-b" keeps only a.
                    string[] strs = str.Split('-');
                    if (strs[0] == "taskName")
                    {
                        taskInfo.taskName = strs[1];
                        str = sr.ReadLine();
                    }
                    else if (strs[0] == "savePos")
                    {
                        taskInfo.savePos = strs[1];
                        str = sr.ReadLine();
                    }
                    else if (strs[0] == "threadNum")
                    {
                        // Base-10 parse; non-numeric text throws FormatException, which the catch
                        // below turns into a message, and the lines after it are not read.
                        taskInfo.threadNum = Convert.ToInt32(strs[1], 10);
                        str = sr.ReadLine();
                    }
                    else if (strs[0] == "searchType")
                    {
                        taskInfo.searchType = strs[1];
                        str = sr.ReadLine();
                    }
                    else if (strs[0] == "dbInfo")
                    {
                        taskInfo.dbInfo = strs[1];
                        str = sr.ReadLine();
                    }
                    else
                    {
                        // Any other key, including taskNote and cutomizedFileName written by
                        // SaveTaskInfo, is skipped here; only the start marker opens the URL
                        // block.
                        if (strs[0] == "startPos" && strs[1] == "Begin")
                        {
                            string contentLink = sr.ReadLine();
                            ArrayList taget = new ArrayList();

                            // Collects raw lines, dashes included, until the end marker or end of
                            // file; the marker itself is consumed and not added.
                            while (contentLink != null && contentLink != "startPos-End")
                            {
                                taget.Add(contentLink);
                                contentLink = sr.ReadLine();
                            }
                            taskInfo.startUrls = taget;
                        }
                        // Reads past the end marker or the skipped line so the outer loop moves
                        // on.
                        str = sr.ReadLine();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as a known key on a line without a dash leaving strs[1] out
                // of range, ends parsing; fields read so far stay set.
                WrongMsgArgs args = new WrongMsgArgs("Spider.TaskManager:" + ex.Message);
                sendWrongMsg(null, args);
            }
            finally
            {
                sr.Close();
            }
            // Returned even after an error, so a non-null result does not mean every field was
            // read.
            return taskInfo;
        }

        /// <summary>
        /// 获取任务连接的默认地址
        /// </summary>
        public static void GetDefaultPath()
        {
            // Must run before SaveTaskInfo, which passes defaultPath to Path.Combine; a null path
            // there throws ArgumentNullException.
            defaultPath = System.Environment.CurrentDirectory;

        }


        /// <summary>
        /// 保存任务
        /// </summary>
        /// <returns></returns>
        public static bool SaveTaskInfo(TaskInformation taskInfo, bool overWrite)
        {
            // Overwrites the static field; because the first result is rooted, Path.Combine
            // returns it unchanged on later calls. Example: defaultPath C:\app gives C:\app\tasks,
            // and task news is written to C:\app\tasks\news.ini.
            taskFolderName = Path.Combine(defaultPath, taskFolderName); 
            string filePath = taskFolderName + @"\" + taskInfo.taskName + ".ini";

            // With overWrite false an existing file stops the save and is left untouched; with it
            // true the file is deleted here, before the checks below run.
            if (File.Exists(filePath))
            {
                if (overWrite)
                {
                    File.Delete(filePath);
                }
                else
                {
                    WrongMsgArgs args = new WrongMsgArgs("Spider.TaskManager:已存在同名任务文件");
                    sendWrongMsg(null, args);
                    return false;
                }
            }

            // The tasks folder is not created here; it must already exist under defaultPath.
            if (!Directory.Exists(taskFolderName))
            {
                WrongMsgArgs args = new WrongMsgArgs("Spider.TaskManager:系统路径出错");
                sendWrongMsg(null, args);
                return false;
            }

            if (taskInfo.taskName == null)
            {
                WrongMsgArgs args = new WrongMsgArgs("Spider.TaskManager:任务名为空");
                if (sendWrongMsg != null)
                {
                    sendWrongMsg(null, args);
                }
                return false;
            }
            // One key-dash-value line per field, in the form ImportTaskInformation splits on; a
            // value containing a dash will not read back whole.
            StreamWriter sw = new StreamWriter(filePath, false, Encoding.Default);
            sw.WriteLine("taskName-" + taskInfo.taskName);
            sw.WriteLine("searchType-" + taskInfo.searchType);
            sw.WriteLine("savePos-" + taskInfo.savePos);
            sw.WriteLine("threadNum-" + taskInfo.threadNum.ToString());
            sw.WriteLine("taskNote-" + taskInfo.taskNote);
            sw.WriteLine("cutomizedFileName-" + taskInfo.customizedFileName);
            sw.WriteLine("dbInfo-" + taskInfo.dbInfo);
            sw.WriteLine("startPos-Begin");
            // A null URL list is reported, but the empty Begin/End block is still written and the
            // save returns true.
            if (taskInfo.startUrls == null)
            {
                WrongMsgArgs args = new WrongMsgArgs("Spider.TaskManager-无起始地址");
                sendWrongMsg(null, args);
            }
            else
            {
                for (int i = 0; i < taskInfo.startUrls.Count; i++)
                {
                    sw.WriteLine((string)taskInfo.startUrls[i]);
                }
            }
            sw.WriteLine("startPos-End");
            sw.Close();
            return true;
        }
    }
}
