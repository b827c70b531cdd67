using System.Globalization;
using System.Resources;

namespace ZaltaVex.Licensing.Nlm.v5 {
	/// <summary>
	/// The message and UI texts of this library, by id (Strings.restext); an unknown id is its own text.
	/// </summary>
	internal static class SR {
		private static readonly ResourceManager Resources = new ResourceManager("ZaltaVex.Licensing.Nlm.v5.Strings", typeof(SR).Assembly);

		public static string GetString(string id) {
			return (id == null) ? null : (Resources.GetString(id, CultureInfo.CurrentUICulture) ?? id);
		}

		public static string GetString(string id, params object[] args) {
			return string.Format(CultureInfo.CurrentCulture, GetString(id), args);
		}
	}
}
