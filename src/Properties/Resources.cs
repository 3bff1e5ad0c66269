/*
 * Creates a ResourceManager for the embedded "ThrottleStorage.Properties.Resources" resources on
 * first access and caches it in a static field. Culture only stores and returns a static
 * CultureInfo; the ResourceManager getter does not read it.
 */
namespace ThrottleStorage.Properties
{
	internal class Resources
	{
		private static System.Resources.ResourceManager _resMgr;

		private static System.Globalization.CultureInfo _resCulture;

		internal Resources()
		{
		}

		[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public static System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (_resMgr == null)
				{
					// The base name must match the embedded resource's namespace-qualified name,
					// or lookups fail.
					_resMgr = new System.Resources.ResourceManager("ThrottleStorage.Properties.Resources", typeof(Resources).Assembly);
				}
				return _resMgr;
			}
		}

		[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public static System.Globalization.CultureInfo Culture
		{
			get
			{
				return _resCulture;
			}
			set
			{
				_resCulture = value;
			}
		}
	}
}
