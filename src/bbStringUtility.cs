public static class bbStringUtility {

	/// <summary>
	/// Splits at the first separator; with none, both parts are empty and false is returned.
	/// </summary>
	public static bool Split(out string argFirst, out string argSecond, string argString, char argSeparator) {
		int i = argString.IndexOf(argSeparator);
		if (i < 0) {
			argFirst = string.Empty;
			argSecond = string.Empty;
			return false;
		}
		argFirst = argString.Substring(0, i);
		argSecond = argString.Substring(i + 1);
		return true;
	}
}
