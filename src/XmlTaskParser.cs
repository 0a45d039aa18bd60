/*
 * Task parser that the factory returns for the xml type.
 */
namespace Spider
{
   public class XmlTaskParser:TaskParser
    {
    }
}
