// Stand-in for mshtml, the Windows COM HTML document engine, which cannot be had here. The parsing is
// handed to HtmlAgilityPack. Only the members that HParser calls are here. As the engine does for a
// document made by InitNew, relative addresses come back resolved against "about:blank".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using HtmlAgilityPack;

namespace mshtml
{
	public class HTMLDocumentClass : Spider.HParser.IPersistStreamInit
	{
		private HtmlDocument _document;
		private HTMLBody _body;

		internal HtmlDocument Document
		{
			get { return _document; }
		}

		public HTMLBody body
		{
			get { return _body; }
		}

		public IHTMLElementCollection links
		{
			get { return Collect("//a[@href]|//area[@href]", node => node.Name == "area" ? (object)new HTMLAreaElementClass(node) : new HTMLAnchorElementClass(node)); }
		}

		public IHTMLElementCollection images
		{
			get { return Collect("//img", node => new HTMLImgElementClass(node)); }
		}

		public string title
		{
			get
			{
				HtmlNode node = _document.DocumentNode.SelectSingleNode("//title");
				return node == null ? "" : HtmlEntity.DeEntitize(node.InnerText).Trim();
			}
		}

		/// <summary>
		/// A document that was written, not loaded from a server, was last modified now.
		/// </summary>
		public string lastModified
		{
			get { return DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture); }
		}

		private IHTMLElementCollection Collect(string xpath, Func<HtmlNode, object> element)
		{
			List<object> items = new List<object>();
			HtmlNodeCollection nodes = _document.DocumentNode.SelectNodes(xpath);
			if (nodes != null)
			{
				foreach (HtmlNode node in nodes)
					items.Add(element(node));
			}
			return new HTMLElementCollection(items);
		}

		/// <summary>
		/// Resolves an address as the engine does against a blank document.
		/// </summary>
		internal static string Resolve(string address)
		{
			if (address == null)
				return null;
			address = HtmlEntity.DeEntitize(address).Trim();
			return Regex.IsMatch(address, "^[a-zA-Z][a-zA-Z0-9+.-]*:") ? address : "about:blank" + address;
		}

		void Spider.HParser.IPersistStreamInit.InitNew()
		{
			_document = new HtmlDocument();
			_body = new HTMLBody(this);
		}

		IntPtr Spider.HParser.IPersistStreamInit.GetClassID() { throw new NotSupportedException(); }
		void Spider.HParser.IPersistStreamInit.IsDirty() { throw new NotSupportedException(); }
		void Spider.HParser.IPersistStreamInit.Load(IntPtr pStream) { throw new NotSupportedException(); }
		void Spider.HParser.IPersistStreamInit.Save(IntPtr pStream, bool fClearDirty) { throw new NotSupportedException(); }
		long Spider.HParser.IPersistStreamInit.GetSizeMax() { throw new NotSupportedException(); }
	}

	public class HTMLBody
	{
		private readonly HTMLDocumentClass _owner;

		internal HTMLBody(HTMLDocumentClass owner)
		{
			_owner = owner;
		}

		public string innerHTML
		{
			set { _owner.Document.LoadHtml(value ?? ""); }
		}

		/// <summary>
		/// The text of the body, without scripts and styles, with runs of white space made one space.
		/// </summary>
		public string innerText
		{
			get
			{
				HtmlNode body = _owner.Document.DocumentNode.SelectSingleNode("//body") ?? _owner.Document.DocumentNode;
				StringBuilder text = new StringBuilder();
				foreach (HtmlNode node in body.DescendantsAndSelf())
				{
					if (node.NodeType != HtmlNodeType.Text)
						continue;
					string parent = node.ParentNode.Name;
					if (parent == "script" || parent == "style" || parent == "title")
						continue;
					text.Append(HtmlEntity.DeEntitize(node.InnerText)).Append(' ');
				}
				return Regex.Replace(text.ToString(), @"\s+", " ").Trim();
			}
		}
	}

	public interface IHTMLElementCollection
	{
		int length { get; }
		object item(object name, object index);
	}

	public class HTMLElementCollection : IHTMLElementCollection
	{
		private readonly List<object> _items;

		internal HTMLElementCollection(List<object> items)
		{
			_items = items;
		}

		public int length
		{
			get { return _items.Count; }
		}

		public object item(object name, object index)
		{
			return _items[Convert.ToInt32(index)];
		}
	}

	public interface IHTMLElement
	{
		object getAttribute(string name, int flags);
	}

	public class HTMLAnchorElementClass : IHTMLElement
	{
		private readonly HtmlNode _node;

		internal HTMLAnchorElementClass(HtmlNode node)
		{
			_node = node;
		}

		/// <summary>
		/// With flags 0 the href comes back resolved, as the engine gives it; other attributes as written.
		/// </summary>
		public object getAttribute(string name, int flags)
		{
			string value = _node.GetAttributeValue(name, null);
			return flags == 0 && string.Equals(name, "href", StringComparison.OrdinalIgnoreCase) ? HTMLDocumentClass.Resolve(value) : value;
		}
	}

	/// <summary>
	/// An image map's area, which the engine lists among the links as an element of its own class.
	/// </summary>
	public class HTMLAreaElementClass : IHTMLElement
	{
		private readonly IHTMLElement _link;

		internal HTMLAreaElementClass(HtmlNode node)
		{
			_link = new HTMLAnchorElementClass(node);
		}

		public object getAttribute(string name, int flags)
		{
			return _link.getAttribute(name, flags);
		}
	}

	public interface IHTMLImgElement
	{
		string src { get; }
	}

	public class HTMLImgElementClass : IHTMLImgElement
	{
		private readonly HtmlNode _node;

		internal HTMLImgElementClass(HtmlNode node)
		{
			_node = node;
		}

		public string src
		{
			get { return HTMLDocumentClass.Resolve(_node.GetAttributeValue("src", null)); }
		}
	}
}
