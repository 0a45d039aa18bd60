/*
 * Turns a parser type enum value into a new parser instance through one static method, so callers
 * pick ini, xml or db parsing.
 */
namespace Spider
{
    /// <summary>
    /// 任务解析器类型
    /// </summary>
   public enum TaskParserType
    {
        ini,xml,db
    }
    /// <summary>
    /// 工厂类
    /// </summary>
   public class TaskParserFactory
   {
       /// <summary>
       /// 创建任务解析器
       /// </summary>
       /// <param name="tpType">任务解析器类型</param>
       /// <returns></returns>
       public static TaskParser CreateTaskParser(TaskParserType tpType)
       {
           switch (tpType)
           {
               case TaskParserType.xml:
                   return new XmlTaskParser();
               case TaskParserType.ini:
                   return new IniTaskParser();
               case TaskParserType.db:
                   return new DbTaskParser();
               default:
                   // Reached only by values outside the three named members, such as
                   // (TaskParserType)5; the caller gets null.
                   return null;
           }
       }
   }
}
