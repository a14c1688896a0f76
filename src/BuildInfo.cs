/*
 * The static constructor loads build metadata once from the Resources text asset Build/build_info:
 * a dotted version and a texture compression flag. BuildVersion parses and prints
 * major.minor.build.
 */
using System;
using UnityEngine;
using Debug=UnityEngine.Debug;

public static class BuildInfo
{
	public const int VersionCode = 1;
  public static BuildVersion version;
  public static string textureCompression = "N";

  static BuildInfo() {
    LoadFromFile();
  }

	static void LoadFromFile() {
    TextAsset file = null;

		// Any failure, such as a missing asset, too few tokens or a bad number, is swallowed.
		// Version then keeps its default and textureCompression keeps N.
		try {
      file = Resources.Load("Build/build_info") as TextAsset;
      // Splits on spaces and newlines. The version is token 1 and the compression flag is token 5,
      // so the file must keep those positions.
      var split = file.text.Split(new[] {' ', '\n'});
      version = new BuildVersion(split[1]);
      textureCompression = split[5];
		} catch(Exception) {
		} finally {
      // Free the memory, please. This doesn't affect the static variables
      if(file != null) {
        Resources.UnloadAsset(file);
      }
    }
  }

}

public struct BuildVersion {
  public int majorVersion;
  public int minorVersion;
  public int build;

  public BuildVersion(int majorVersion, int minorVersion, int build) {
    this.majorVersion = majorVersion;
    this.minorVersion = minorVersion;
    this.build = build;
  }

  public BuildVersion(string versionString) {
    var split = Helper.ParseStringToIntArray(versionString, '.');
    majorVersion = split[0];
    minorVersion = split[1];
    build = split[2];
  }

  public BuildVersion IncrementBuild() {
    return new BuildVersion(majorVersion, minorVersion, build + 1);
  }

  public override string ToString() {
    // Build is zero-padded to four digits, e.g. 1.2.37 prints as 1.2.0037.
    return String.Format("{0}.{1}.{2:0000}", majorVersion, minorVersion, build);
  }
}
