using SystemTools;
using Microsoft.Win32;
using Newtonsoft.Json;
using PKTB;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Management;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Principal;
using System.Windows.Forms;

namespace SystemTools
{
	internal class ShellHelper
	{
		public class RegistryHelper
		{
			[DllImport("Kernel32.dll", EntryPoint = "GetShortPathName")]
			private static extern uint GetShortPathName([MarshalAs(UnmanagedType.LPTStr)] string longPath, [Out][MarshalAs(UnmanagedType.LPTStr)] System.Text.StringBuilder shortPath, uint bufferSize);

			public static void RegisterComServer(string progIdKey, string classKey, string description, string serverPath, string executablePath, Guid appId)
			{
				using RegistryKey progIdRegistryKey = Registry.ClassesRoot.CreateSubKey(progIdKey);
				progIdRegistryKey.SetValue("", classKey);
				if (classKey != null && classKey.Length > 0)
				{
					using RegistryKey registryKey = Registry.ClassesRoot.CreateSubKey(classKey);
					if (description != null)
					{
						registryKey.SetValue("", description);
					}
					if (serverPath != null)
					{
						using RegistryKey serverKey = registryKey.CreateSubKey(ResourceStrings.StringTable.GetString(39042));
						serverKey.SetValue("", ToShortPath(serverPath));
					}
					if (executablePath != null)
					{
						using RegistryKey executableKey = registryKey.CreateSubKey(ResourceStrings.StringTable.GetString(39068));
						executableKey.SetValue("", ToShortPath(executablePath) + ResourceStrings.StringTable.GetString(36650));
						registryKey.SetValue(ResourceStrings.StringTable.GetString(9926), Path.GetDirectoryName(executablePath));
						registryKey.SetValue(ResourceStrings.StringTable.GetString(9938), appId);
					}
				}
			}

			public static bool KeyExists(string keyName)
			{
				return Registry.ClassesRoot.OpenSubKey(keyName, writable: false) != null;
			}

			private static string ToShortPath(string path)
			{
				System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(1000);
				uint num = (uint)stringBuilder.Capacity;
				GetShortPathName(path, stringBuilder, num);
				return stringBuilder.ToString();
			}
		}

		[DllImport("Shell32.dll", EntryPoint = "SHChangeNotify")]
		private static extern int SHChangeNotify(int eventId, int flags, IntPtr item1, IntPtr item2);

		public static int RegisterShellCommand(string keyValue, string commandPath, string attributeValue)
		{
			string n = ResourceStrings.StringTable.GetString(8722);
			string n2 = ResourceStrings.StringTable.GetString(36576);
			string value = "";
			RegistryKey registryKey = null;
			RegistryKey registryKey2 = null;
			try
			{
				for (int i = 0; i < 2; i++)
				{
					registryKey = Registry.ClassesRoot.CreateSubKey(n);
					if (registryKey != null)
					{
						registryKey.SetValue("", keyValue);
						registryKey.SetValue(ResourceStrings.StringTable.GetString(36638), attributeValue);
						registryKey.Close();
						registryKey = null;
					}
					registryKey2 = Registry.ClassesRoot.CreateSubKey(n2);
					if (registryKey2 != null)
					{
						registryKey2.SetValue("", commandPath + value + ResourceStrings.StringTable.GetString(36650));
						registryKey2.Close();
						registryKey2 = null;
					}
					n = ResourceStrings.StringTable.GetString(8768);
					n2 = ResourceStrings.StringTable.GetString(36664);
					value = ResourceStrings.StringTable.GetString(36736);
				}
			}
			catch
			{
				return 1;
			}
			finally
			{
				registryKey?.Close();
				registryKey2?.Close();
			}
			return 0;
		}

		public static bool IsAdministrator()
		{
			try
			{
				return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
			}
			catch (UnauthorizedAccessException)
			{
				return false;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public static void MinimizeAllWindows()
		{
			SHChangeNotify(134217728, 4096, IntPtr.Zero, IntPtr.Zero);
			Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringTable.GetString(36748)), throwOnError: true);
			object target = Activator.CreateInstance(typeFromCLSID);
			object obj = typeFromCLSID.InvokeMember(ResourceStrings.StringTable.GetString(36824), BindingFlags.InvokeMethod, null, target, new object[0]);
			Type type = obj.GetType();
			object obj2 = type.InvokeMember(ResourceStrings.StringTable.GetString(36842), BindingFlags.GetProperty, null, obj, null);
			for (int i = 0; i < (int)obj2; i++)
			{
				object target2 = type.InvokeMember(ResourceStrings.StringTable.GetString(36856), BindingFlags.InvokeMethod, null, obj, new object[1]
				{
					i
				});
				Type type2 = target2.GetType();
				if ((string)type2.InvokeMember(ResourceStrings.StringTable.GetString(2370), BindingFlags.GetProperty, null, target2, null) == ResourceStrings.StringTable.GetString(36868))
				{
					type2.InvokeMember(ResourceStrings.StringTable.GetString(36904), BindingFlags.InvokeMethod, null, target2, null);
				}
			}
		}

		public static bool SetOfficeOptions()
		{
			try
			{
				bool result = false;
				RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(ResourceStrings.StringTable.GetString(36922));
				if (registryKey != null)
				{
					registryKey.Close();
					registryKey = Registry.CurrentUser.CreateSubKey(ResourceStrings.StringTable.GetString(36992));
					registryKey.SetValue(ResourceStrings.StringTable.GetString(37146), 62);
					registryKey.Close();
					result = true;
				}
				registryKey = Registry.CurrentUser.OpenSubKey(ResourceStrings.StringTable.GetString(37180));
				if (registryKey != null)
				{
					registryKey.Close();
					registryKey = Registry.CurrentUser.CreateSubKey(ResourceStrings.StringTable.GetString(37250));
					registryKey.SetValue(ResourceStrings.StringTable.GetString(37146), 62);
					registryKey.Close();
					result = true;
				}
				registryKey = Registry.CurrentUser.OpenSubKey(ResourceStrings.StringTable.GetString(37404));
				if (registryKey != null)
				{
					registryKey.Close();
					registryKey = Registry.CurrentUser.CreateSubKey(ResourceStrings.StringTable.GetString(37474));
					registryKey.SetValue(ResourceStrings.StringTable.GetString(37146), 62);
					registryKey.Close();
					result = true;
				}
				registryKey = Registry.CurrentUser.OpenSubKey(ResourceStrings.StringTable.GetString(37628));
				if (registryKey != null)
				{
					registryKey.Close();
					registryKey = Registry.CurrentUser.CreateSubKey(ResourceStrings.StringTable.GetString(37700));
					registryKey.SetValue(ResourceStrings.StringTable.GetString(37146), 62);
					registryKey.Close();
					result = true;
				}
				registryKey = Registry.CurrentUser.OpenSubKey(ResourceStrings.StringTable.GetString(37856));
				if (registryKey != null)
				{
					registryKey.Close();
					registryKey = Registry.CurrentUser.CreateSubKey(ResourceStrings.StringTable.GetString(37928));
					registryKey.SetValue(ResourceStrings.StringTable.GetString(37146), 62);
					registryKey.Close();
					result = true;
				}
				registryKey = Registry.CurrentUser.OpenSubKey(ResourceStrings.StringTable.GetString(38084));
				if (registryKey != null)
				{
					registryKey.Close();
					registryKey = Registry.CurrentUser.CreateSubKey(ResourceStrings.StringTable.GetString(38154));
					registryKey.SetValue(ResourceStrings.StringTable.GetString(37146), 62);
					registryKey.Close();
					result = true;
				}
				registryKey = Registry.CurrentUser.OpenSubKey(ResourceStrings.StringTable.GetString(38308));
				if (registryKey != null)
				{
					registryKey.Close();
					registryKey = Registry.CurrentUser.CreateSubKey(ResourceStrings.StringTable.GetString(38376));
					registryKey.SetValue(ResourceStrings.StringTable.GetString(37146), 62);
					registryKey.Close();
					result = true;
				}
				registryKey = Registry.CurrentUser.OpenSubKey(ResourceStrings.StringTable.GetString(38528));
				if (registryKey != null)
				{
					registryKey.Close();
					registryKey = Registry.CurrentUser.CreateSubKey(ResourceStrings.StringTable.GetString(38594));
					registryKey.SetValue(ResourceStrings.StringTable.GetString(37146), 62);
					registryKey.Close();
					result = true;
				}
				return result;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
				return false;
			}
		}

		public static string[] GetValuesByKey(string text, string key)
		{
			key = key.ToLower();
			List<string> list = new List<string>();
			string[] array = text.Split(new string[2]
			{
				ResourceStrings.StringTable.GetString(38744),
				ResourceStrings.StringTable.GetString(38750)
			}, StringSplitOptions.RemoveEmptyEntries);
			foreach (string line in array)
			{
				string[] array2 = line.Split(new char[1] { '=' }, 2);
				if (array2[0].Trim().ToLower() == key)
				{
					list.Add(array2[1]);
				}
			}
			return list.ToArray();
		}

		public static string ToPersianDateString(string dateText)
		{
			DateTime now = DateTime.Now;
			if (dateText != null)
			{
				now = Convert.ToDateTime(dateText);
			}
			return FormatPersianDateTime(now);
		}

		public static string FormatPersianDateTime(DateTime dateTime)
		{
			try
			{
				PersianCalendar persianCalendar = new PersianCalendar();
				return string.Format(ResourceStrings.StringTable.GetString(38756), persianCalendar.GetYear(dateTime), persianCalendar.GetMonth(dateTime), persianCalendar.GetDayOfMonth(dateTime), persianCalendar.GetHour(dateTime), persianCalendar.GetMinute(dateTime), persianCalendar.GetSecond(dateTime));
			}
			catch
			{
				return "";
			}
		}

		public static DateTime GetNetworkTime()
		{
			DateTime now;
			try
			{
				TSAClient tSAClient = new TSAClient(Launcher.Program.ConfigurationValue, InputConfigType.XML);
				Crypto crypto = new Crypto();
				string token = tSAClient.SignTst(crypto.UnicodeToBase64(ResourceStrings.StringTable.GetString(38836)), false, ResourceStrings.StringTable.GetString(38842));
				now = crypto.TstExtractTime(token);
			}
			catch (Exception)
			{
				try
				{
					byte[] array = new byte[48];
					array[0] = 27;
					IPEndPoint remoteEP = new IPEndPoint(Dns.GetHostEntry(ResourceStrings.StringTable.GetString(38870)).AddressList[0], 123);
					using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
					{
						socket.Connect(remoteEP);
						socket.ReceiveTimeout = 3000;
						socket.Send(array);
						socket.Receive(array);
						socket.Close();
					}
					ulong value = BitConverter.ToUInt32(array, 40);
					ulong value2 = BitConverter.ToUInt32(array, 44);
					ulong num = SwapEndianness(value);
					ulong num2 = SwapEndianness(value2);
					ulong ms = num * 1000 + num2 * 1000 / 0x100000000UL;
					DateTime dateTime = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds((long)ms);
					now = dateTime.ToLocalTime();
				}
				catch
				{
					now = DateTime.Now;
				}
			}
			return now;
		}

		private static uint SwapEndianness(ulong value)
		{
			return (uint)(((value & 0xFF) << 24) + ((value & 0xFF00) << 8) + ((value & 0xFF0000L) >> 8) + ((value & 0xFF000000u) >> 24));
		}

		public static HttpStatusCode PostJsonRequest(string _address, object _value, string _token, out string _response, string _method = "POST")
		{
			byte[] bytes = System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(_value));
			_response = "";
			HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(ResourceStrings.StringTable.GetString(38906) + _address);
			httpWebRequest.Credentials = CredentialCache.DefaultCredentials;
			httpWebRequest.ProtocolVersion = HttpVersion.Version11;
			httpWebRequest.Method = _method;
			httpWebRequest.ContentType = ResourceStrings.StringTable.GetString(19394);
			httpWebRequest.ContentLength = bytes.Length;
			httpWebRequest.Headers.Add(ResourceStrings.StringTable.GetString(38952), ResourceStrings.StringTable.GetString(38970));
			if (!string.IsNullOrEmpty(_token))
			{
				httpWebRequest.Headers.Add(ResourceStrings.StringTable.GetString(38984), ResourceStrings.StringTable.GetString(39014) + _token);
			}
			httpWebRequest.Accept = ResourceStrings.StringTable.GetString(39032);
			Stream requestStream = httpWebRequest.GetRequestStream();
			requestStream.Write(bytes, 0, bytes.Length);
			StreamReader streamReader = null;
			HttpWebResponse httpWebResponse = null;
			try
			{
				httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
				if (httpWebResponse.StatusCode == HttpStatusCode.OK)
				{
					streamReader = new StreamReader(httpWebResponse.GetResponseStream(), System.Text.Encoding.GetEncoding(ResourceStrings.StringTable.GetString(38970)));
					_response = streamReader.ReadToEnd();
				}
				return httpWebResponse.StatusCode;
			}
			catch (WebException ex)
			{
				if (ex.Response != null)
				{
					using (HttpWebResponse httpWebResponse2 = (HttpWebResponse)ex.Response)
					{
						using (StreamReader streamReader2 = new StreamReader(httpWebResponse2.GetResponseStream()))
						{
							_response = streamReader2.ReadToEnd();
						}
						return httpWebResponse2.StatusCode;
					}
				}
				_response = ex.Message;
			}
			finally
			{
				streamReader?.Close();
			}
			return default(HttpStatusCode);
		}
	}
}
