/*
 * Keeps a most-recent-first list of path names, with no case-insensitive duplicates and at most
 * Limit entries. Add moves a name to the front and trims the tail. Prune drops entries that fail a
 * per-class test: file existence here, directory existence in the folder subclass.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZenraTra.General;
using System.IO;

namespace ZenraTra.General
{
  public class FileHistoryList : List<string>
  {
    static protected TestEntry DefaultEntryTester =
      delegate (string sfn) {
      return File.Exists(sfn);
    };

    protected delegate bool TestEntry (string sfn);

    protected int cLimit = 10;
    public int Limit { get { return cLimit; } }

    protected TestEntry EntryTester = DefaultEntryTester;

    /// <summary>
    /// A limit of zero or below keeps the default of 10.
    /// </summary>
    public FileHistoryList (int cLimitCount = 0)
    {
      if (cLimitCount > 0)
        cLimit = cLimitCount;
    }
 
    public FileHistoryList (IEnumerable<string> ien, int cLimit = 10)
    : this (cLimit)
    {
      if (ien != null) {
        // Add puts each name first, so the names are added from the last to keep their order.
        List<string> lstNames = new List<string>(ien);
        lstNames.Reverse();
        foreach (string sFileName in lstNames) {
          Add(sFileName);
        }
      }
    }

    /// <summary>
    /// With limit 3 and [a, b, c], Add("B") gives [B, a, c]; then Add("d") gives [d, B, a].
    /// </summary>
    public void Add (string sfn)
    {
      int iIdx = Find(sfn);

      if (iIdx >= 0)
        RemoveAt(iIdx);
      Insert(0, sfn);
      while (Count > cLimit) {
        RemoveAt(Count - 1);
      }
    }

    public int Find (string sfn)
    {
      int iIdx = -1;

      for (int i = 0; i < Count; i++) {
        if (String.Compare(this[i], sfn, true) == 0) {
          iIdx = i;
          break;
        }
      }
      return iIdx;
    }

    /// <summary>
    /// Surviving entries keep their order.
    /// </summary>
    public void Prune ()
    {
      List<string> lists = new List<string>();

      foreach (string sfn in this) {
        if (EntryTester(sfn))
          lists.Add(sfn);
      }
      Clear();
      InsertRange(0, lists);
    }
  }

public class FolderHistoryList : FileHistoryList
{
  static private TestEntry FolderTester =
  delegate (string s) {
    return Directory.Exists(s);
    };

  /// <summary>
  /// The folder test replaces the file test only after the base constructor has run, and that
  /// constructor adds names without testing them.
  /// </summary>
  public FolderHistoryList (int cLimitCount = 0) : base (cLimitCount)
  {
    EntryTester = FolderTester;
  }

  public FolderHistoryList (IEnumerable<string> ien, int cLimit = 10)
  : base (ien, cLimit)
  {
    EntryTester = FolderTester;
  }
}
}
