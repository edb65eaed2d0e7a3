/*
 * Minimal ISite that always reports design mode and stores only a name; it offers no services,
 * component or container and returns null for each.
 */
using System;
using System.ComponentModel;

namespace MonoTouch.Design.Server
{
	public class DesignerSite : ISite
	{
		string name;

		#region IServiceProvider implementation

		public object GetService (Type serviceType)
		{
			return null;
		}

		#endregion

		#region ISite implementation

		public IComponent Component {
			get {
				return null;
			}
		}

		public IContainer Container {
			get {
				return null;
			}
		}

		public bool DesignMode {
			get {
				return true;
			}
		}

		public string Name {
			get {
				return name;
			}
			set {
				name = value;
			}
		}

		#endregion
	}
}
