using System;

namespace SettingsData
{
	internal class SettingsRecord
	{
		public string ServerName = string.Empty;

		public string PortNumber = string.Empty;

		public string FolderPath = string.Empty;

		public string OutputFormat = string.Empty;

		public string LanguageCode = string.Empty;

		public string Comment = string.Empty;

		public string Serialize()
		{
			return ServerName + GALSAREN_Service_Remoting.Cmd.cmdFieldDelemiter + PortNumber + GALSAREN_Service_Remoting.Cmd.cmdFieldDelemiter + FolderPath + GALSAREN_Service_Remoting.Cmd.cmdFieldDelemiter + OutputFormat + GALSAREN_Service_Remoting.Cmd.cmdFieldDelemiter + LanguageCode + GALSAREN_Service_Remoting.Cmd.cmdFieldDelemiter + Comment;
		}

		public void Deserialize(string data)
		{
			string[] array = data.Split(GALSAREN_Service_Remoting.Cmd.cmdFieldDelemiter.ToCharArray());
			ServerName = array[0];
			PortNumber = array[1];
			FolderPath = array[2];
			OutputFormat = array[3];
			LanguageCode = array[4];
			Comment = array[5];
		}
	}
}
