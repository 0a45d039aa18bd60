using System;
using System.Drawing.Imaging;

namespace Spider
{
	public class TestSpider
	{
		/// <summary>
		/// Used to start the program
		/// </summary>
		
		[STAThread]
		public static void Main(string[] args)
		{		
			// No arguments means an interactive start; a scheduled task passes the profile name as
			// the first argument.
			if(args.Length == 0)
			{
				//Start with no arguments
				SpiderForm f = new SpiderForm() ;
				f.ArgLessLoad();
			}			
			else
			{
				//Get arguments if any from scheduler.
				string argProfile = args[0];

				SpiderForm f = new SpiderForm() ;
				f.ArgLoad(argProfile);
			}
		}
	}
}
