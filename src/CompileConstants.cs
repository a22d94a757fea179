/*
 * Build switches of the standalone desktop build: not the editor, not mobile, not Android.
 * PLATFORM = "standalone" is the "pf" of this build in versions.info and in the login request.
 * BUNDLE_TYPE = "standalone" is the last part of the content file name:
 * deploy/{v}/deploy_{v}_{lang}_standalone.amf3.
 */
public static class CompileConstants
{
	public static readonly bool EDITOR = false;
	public static readonly bool MOBILE = false;
	public static readonly bool ANDROID = false;
	public static readonly string PLATFORM = "standalone";
	public static readonly string BUNDLE_TYPE = "standalone";
}
