/*
 * Substring helpers in the manner of VB's Left, Right and Mid, built on String.Substring. Left
 * returns "" when the string is shorter than length, e.g. Left("ab", 3) is ""; Right and both Mid
 * overloads pass straight to Substring and throw on out-of-range arguments.
 */
namespace Spider
{
	internal class StringPlus			// Various string methods
	{
		public static string Left(string param, int length) 
		{
			string result = "";
			if(param.Length >= length)
			{ 
				result = param.Substring(0,length);
			}

			return result;
		}

		public static string Right(string param, int length) 
		{
			string result = param.Substring(param.Length - length, length);			
			return result;
		}
	
		public static string Mid(string param, int startIndex, int length) 
		{
			string result = param.Substring(startIndex, length);			
			return result;
		}
	
		public static string Mid(string param, int startIndex) 
		{
			string result = param.Substring(startIndex);			
			return result;
		}

	} 
}
