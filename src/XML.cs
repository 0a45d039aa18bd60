using System;
using System.Collections;

using System.Text;

using System.Xml;
using System.IO;

namespace Spider
{
	
	public class XML
	{
		// Google defines the limit for the number of URIs in a Sitemap at 50,000 and the file size of the sitemap at 10MB
		// If the number of URI exceeds these limits the program will automatically create a sitemap index file and a 
		// sequence of filenames with numbering added to each file name i.e.
		// map1-sitemap.xml, map2-sitemap.xml etc.
		// That is unless there are more than 100,000 URIs in which case youo shoudl redefine the list of URIs in the 
		// spider program settings window to reduce the number the spider finds and hence the numer of Sitemap files 
		// created.
		private static int itemlimit = 50000;

		/// <summary>
		/// Orders entries by the string form of their keys, giving sitemaps sorted by address.
		/// </summary>
		public class myDefaultClass : IComparer  
		{

			//explicit implementation of compare function for IComparer interface
			int IComparer.Compare(object x,object y) 
			{
				
				DictionaryEntry a = (DictionaryEntry) x;
				DictionaryEntry b = (DictionaryEntry) y;
				
				return(String.Compare(a.Key.ToString(),b.Key.ToString()));

			}
		}
		
		public XML()
		{
		}

		public static string ReturnXML(Hashtable results, string path, string xmlFilename, string frequency)
		{
			Directory.CreateDirectory(path);
			
			ArrayList arrMatch = new ArrayList(results.Count);
				
			foreach(DictionaryEntry l in results)
			{
				arrMatch.Add(l);
			}

			//Create and instantiate a Class custom comparer object
			//This will override the default comparer used in the .Sort of the array below
			IComparer MyCompare = new myDefaultClass();
			// The hashtable has no order, so sorting makes output stable between runs.
			arrMatch.Sort(MyCompare);

			// If there are more than 50,000 URIs generate a Sitemap Index file and sequentially numbered Sitemap files
			if(arrMatch.Count > itemlimit) return ReturnIndexXML(arrMatch, path, xmlFilename, frequency);

			// Otherwise generate just one Sitemap
			else return ReturnSingleXML(arrMatch, path, xmlFilename, frequency);
		}
		
		public static string ReturnSingleXML(ArrayList al, string path, string xmlFilename, string frequency)
		{								
			//create the file
			XmlTextWriter xmlDocument = new XmlTextWriter(path + xmlFilename, Encoding.UTF8);
			
			// Use indenting for readability
			xmlDocument.Formatting = Formatting.Indented;
			xmlDocument.WriteStartDocument();
			
			// Write the top level collection to start a new Sitemap xml dcoument
			// http://www.google.com/schemas/sitemap/0.84
			xmlDocument.WriteStartElement("urlset","http://www.google.com/schemas/sitemap/0.84");
			
			string convertedPath;
			
			// as we cycle through the array wirive each URI as new node until they are all done
				
			foreach(DictionaryEntry c in al)
			{			

				// Only entries whose value is the success status become url nodes; all others are
				// skipped.
				if(c.Value.ToString() == "STATUS_SUCCESS")
				{
					// first we write the xml elements containing the required URI info
					xmlDocument.WriteStartElement("url");
					// Escaped ampersands are turned back into plain ones because the writer
					// escapes them again; otherwise they would appear doubly encoded.
					convertedPath = c.Key.ToString().Replace("&amp;", "&");
					xmlDocument.WriteElementString("loc", convertedPath);
					xmlDocument.WriteElementString("changefreq", frequency);
					xmlDocument.WriteEndElement();
				}
			}
			
			// Close the last node, finish the document, write it to disk and compress the xml file
			xmlDocument.WriteEndElement();
			xmlDocument.WriteEndDocument();   
			xmlDocument.Close();	  
			// The plain file stays in place after compression, since it is read back below.
			Gzip.Compress(path + xmlFilename);

			return GetXmlString(path + xmlFilename);
		}	
			
		public static string ReturnIndexXML(ArrayList al, string path, string xmlFilename, string frequency)
		{
			// Start by assigning 1 to the sequence variable
			int sequence = 1;
			// Create a new Sitemap document		
			string xmlFilename2 = "map" + sequence.ToString() + "-" + xmlFilename;
			XmlTextWriter xmlDocument = new XmlTextWriter(path + xmlFilename2, Encoding.UTF8);
			
			// Use indenting for readability
			xmlDocument.Formatting = Formatting.Indented;
			xmlDocument.WriteStartDocument();
			
			// Write the top level collection to start a new Sitemap xml dcoument
			// http://www.google.com/schemas/sitemap/0.84
			xmlDocument.WriteStartElement("urlset","http://www.google.com/schemas/sitemap/0.84");
			
			string convertedPath;
			int count = 0;
			
			// as we cycle through the array we transfere each URI into a new node until they are all done
				
			foreach(DictionaryEntry c in al)
			{			
				if(c.Value.ToString() == "STATUS_SUCCESS")
				{
					// incriment the item counter
					count = count + 1;

					// if it is greater than the itemlimit
					if(count > itemlimit)
					{
						// Close the current index,finish the xml Sitemap document
						xmlDocument.WriteEndElement();
						xmlDocument.WriteEndDocument(); 
						xmlDocument.Close();
						
						// Compress the sequentially numbered Sitemap file
						Gzip.Compress(path + xmlFilename2);
					
						// incriment the sequence numberand make a new sitemap file name

						sequence = sequence + 1;
						xmlFilename2 = "map" + sequence.ToString() + "-" + xmlFilename;
						
						// create a new xml document contining the new sitemap
						xmlDocument = new XmlTextWriter(path + xmlFilename2, Encoding.UTF8);              
            
						// Use indenting for readability
						xmlDocument.Formatting = Formatting.Indented;
						xmlDocument.WriteStartDocument();
			 
						// Write the top level collection to start the new Sitemap xml dcoument
						// http://www.google.com/schemas/sitemap/0.84
						xmlDocument.WriteStartElement("urlset","http://www.google.com/schemas/sitemap/0.84");
						
						// Reset the item counter for each 50,000 items i.e. the next Sitemap file

						count = 1;
					}
					// first we write the xml elements containing the required URI info
					xmlDocument.WriteStartElement("url");
					convertedPath = c.Key.ToString().Replace("&amp;", "&");
					xmlDocument.WriteElementString("loc", convertedPath);
					xmlDocument.WriteElementString("changefreq", frequency);
					xmlDocument.WriteEndElement();
				}
			}
			// Close the last sitemap file.
			xmlDocument.WriteEndElement();
			xmlDocument.WriteEndDocument();
			xmlDocument.Close();
			Gzip.Compress(path + xmlFilename2);
			
			// Now create the Sitemap Index XMLdocument
			// First cycle through the numbered file names and generate a new node for each
			xmlDocument = new XmlTextWriter(path + "index-" + xmlFilename, Encoding.UTF8);              
            
			// Use indenting for readability
			xmlDocument.Formatting = Formatting.Indented;
			xmlDocument.WriteStartDocument();
			
			// Write the top level collection to start a new SitemapIndexr xml dcoument
			// http://www.google.com/schemas/sitemap/0.84
			xmlDocument.WriteStartElement("sitemapindex","http://www.google.com/schemas/sitemap/0.84");
			// Sequence is the count of files written, so numbering runs from 1 through sequence
			// inclusive; for example 120,000 addresses give map1 to map3.
			for(int i = 1; i < sequence + 1; i++)
			{
				// Create a new node
				xmlDocument.WriteStartElement("sitemap");
				// Entries are bare file names, relative to wherever the index is served.
				xmlDocument.WriteElementString("loc", ("map" + i.ToString() + "-" + xmlFilename));
				xmlDocument.WriteEndElement();
			}
			
			// Close the last node, finish the document, write it to disk and compress the xml file
			xmlDocument.WriteEndElement();
			xmlDocument.WriteEndDocument();   
			xmlDocument.Close();	  
			
			// Each of the  Index file will be gzipped and compressed too.
			Gzip.Compress(path + "index-" + xmlFilename);
			return GetXmlString(path + "index-" + xmlFilename);
		}

		// This gets the Sitemap file contents
		private static string GetXmlString(string strFile)
		{
			XmlDocument xdoc = new XmlDocument();
			// With no resolver, external references in the document are not fetched while loading.
			xdoc.XmlResolver = null;
			try
			{
					xdoc.Load(strFile);
			}
			catch (XmlException e)
			{
					// A parse failure is only logged, and the writer then outputs whatever the
					// document holds, possibly nothing.
					System.Console.WriteLine(e.Message);
			}
			StringWriter sw = new StringWriter();
			XmlTextWriter xtw = new XmlTextWriter(sw);
			xdoc.WriteTo(xtw);                
			return sw.ToString();
		}
	}
}
