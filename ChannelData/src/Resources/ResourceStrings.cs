using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace Resources
{
	[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
	[DebuggerNonUserCode]
	internal class ResourceStrings
	{
		private static ResourceManager resourceMan;

		private static CultureInfo resourceCulture;

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(ResourceStrings.resourceMan, null))
				{
					ResourceManager resourceManager = new ResourceManager("", typeof(ResourceStrings).Assembly);
					ResourceStrings.resourceMan = resourceManager;
				}
				return ResourceStrings.resourceMan;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static CultureInfo Culture
		{
			get
			{
				return ResourceStrings.resourceCulture;
			}
			set
			{
				ResourceStrings.resourceCulture = value;
			}
		}

		internal static string GetEmptyText()
		{
			return ResourceStrings.ResourceManager.GetString(Codec.DecodeBase64(""), ResourceStrings.resourceCulture);
		}

		internal static string GetLocalizedText()
		{
			return ResourceStrings.ResourceManager.GetString(Codec.DecodeBase64("cgBlAGMAbwByAGQA"), ResourceStrings.resourceCulture);
		}

		internal ResourceStrings()
		{
		}
	}
}
