using CertificateTools;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Xml;

namespace CertificateTools
{
	internal class CertificateUpdater
	{
		public struct CertificateEntry
		{
			public string Name;

			public string StoreName;

			public string Thumbprint;

			public string Url;
		}

		private XmlDocument certificateList;

		public CertificateUpdater()
		{
			try
			{
				byte[] array = DownloadBytes(ResourceStrings.StringTable.GetString(36354));
				if (array != null)
				{
					string text = System.Text.Encoding.ASCII.GetString(array, 0, array.Length);
					if (text != "")
					{
						certificateList = new XmlDocument();
						text = text.Replace(ResourceStrings.StringTable.GetString(2134), "").Replace(ResourceStrings.StringTable.GetString(2140), "").Replace(ResourceStrings.StringTable.GetString(2146), "");
						certificateList.LoadXml(text);
					}
				}
			}
			catch
			{
			}
		}

		private byte[] DownloadBytes(string url)
		{
			try
			{
				HttpWebResponse obj = (HttpWebResponse)((HttpWebRequest)WebRequest.Create(url)).GetResponse();
				Stream responseStream = obj.GetResponseStream();
				int num = 0;
				byte[] array = new byte[4096];
				byte[] array2 = new byte[0];
				do
				{
					num = responseStream.Read(array, 0, array.Length);
					if (num != 0)
					{
						byte[] array3 = new byte[num];
						Buffer.BlockCopy(array, 0, array3, 0, num);
						array2 = array2.Concat(array3).ToArray();
					}
				}
				while (num > 0);
				return array2;
			}
			catch
			{
				return null;
			}
		}

		public List<CertificateEntry> GetMissingCertificates()
		{
			List<CertificateEntry> list = new List<CertificateEntry>();
			if (certificateList == null)
			{
				return null;
			}
			XmlNodeList xmlNodeList = certificateList.SelectNodes(ResourceStrings.StringTable.GetString(36462));
			for (int i = 0; i < xmlNodeList.Count; i++)
			{
				CertificateEntry item = default(CertificateEntry);
				item.Name = xmlNodeList.Item(i).Attributes[ResourceStrings.StringTable.GetString(36516)].InnerText;
				item.Thumbprint = xmlNodeList.Item(i).SelectNodes(ResourceStrings.StringTable.GetString(36528)).Item(0).InnerText;
				item.StoreName = xmlNodeList.Item(i).SelectNodes(ResourceStrings.StringTable.GetString(36552)).Item(0).InnerText;
				item.Url = xmlNodeList.Item(i).SelectNodes(ResourceStrings.StringTable.GetString(140)).Item(0).InnerText;
				X509Store x509Store;
				if (item.StoreName == ResourceStrings.StringTable.GetString(36564))
				{
					x509Store = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
				}
				else
				{
					x509Store = new X509Store(StoreName.CertificateAuthority, StoreLocation.CurrentUser);
				}
				x509Store.Open(OpenFlags.OpenExistingOnly);
				X509Certificate2Collection x509Certificate2Collection = x509Store.Certificates.Find(X509FindType.FindByThumbprint, item.Thumbprint, false);
				x509Store.Close();
				if (x509Certificate2Collection.Count == 0)
				{
					list.Add(item);
				}
			}
			return list;
		}

		public bool InstallCertificate(CertificateEntry entry)
		{
			try
			{
				X509Store x509Store;
				if (entry.StoreName == ResourceStrings.StringTable.GetString(36564))
				{
					x509Store = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
				}
				else
				{
					x509Store = new X509Store(StoreName.CertificateAuthority, StoreLocation.CurrentUser);
				}
				x509Store.Open(OpenFlags.ReadWrite);
				byte[] rawData = DownloadBytes(entry.Url);
				X509Certificate2 certificate = new X509Certificate2(rawData);
				if (new X509Certificate2Collection(certificate).Find(X509FindType.FindByThumbprint, entry.Thumbprint, false).Count == 0)
				{
					x509Store.Close();
					return false;
				}
				x509Store.Add(certificate);
				x509Store.Close();
				return true;
			}
			catch
			{
				return false;
			}
		}
	}
}
