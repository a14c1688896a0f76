/*
 * Small file-system helpers. The two listing methods match file names only, not paths, by a
 * case-sensitive substring test, so an empty filter matches every file. They look only at the
 * given directory's top level, and the count method returns the same number the list method would
 * produce.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class IOHelper {
  public static void CreateDirIfDoesntExist(string path) {
    bool isExists = Directory.Exists(path);

    if (!isExists) {
      Directory.CreateDirectory(path);
    }
  }

  public static List<string> GetFilesInDir(string path, string containedString) { 
    DirectoryInfo d = new DirectoryInfo(path);

    List<string> names = new List<string>();

    foreach (var file in d.GetFiles()) {
      if (file.Name.Contains(containedString)) {
        names.Add(file.Name);
      }
    }
    return names;
  }

  public static int CountFilesInDir(string path, string containedString) {
    int count = 0;

    DirectoryInfo d = new DirectoryInfo(path);
    if (d != null) {
      foreach (var file in d.GetFiles()) {
        if (file.Name.Contains(containedString)) {
          count++;
        }
      }

      return count;
    }

    return 0;
  }
}
