// Stand-in for the iOS SDK: [Export] and [Register], which name the native selector or class of a managed member or type.
using System;

namespace Foundation {
	[AttributeUsage (AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property)]
	public partial class ExportAttribute : Attribute {
		public ExportAttribute (string selector)
		{
			Selector = selector;
		}

		public string Selector { get; }
	}

	[AttributeUsage (AttributeTargets.Class | AttributeTargets.Interface)]
	public sealed partial class RegisterAttribute : Attribute {
		public RegisterAttribute (string name)
		{
			Name = name;
		}

		public RegisterAttribute (string name, bool isWrapper) : this (name)
		{
		}

		public string Name { get; }
		public bool SkipRegistration { get; }
	}
}
