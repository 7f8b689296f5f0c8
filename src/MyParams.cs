namespace garmetec
{
	public static class MyParams
	{
		/// <summary>
		/// The detail screen offers sharing on Facebook.
		/// </summary>
		public static readonly bool FACEBOOK = true;

		/// <summary>
		/// The category list has a header with the partner logo, which takes position 0.
		/// </summary>
		public static readonly bool HasKategorieImage = true;
	}
}
