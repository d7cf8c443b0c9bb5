/*
 * Resolves a program name to a full file path from the PATH and PATHEXT environment variables,
 * which are read once into static lists shared by every instance. Find first checks the
 * per-instance cache. It then either resolves a name that carries a directory directly, or
 * searches the current directory followed by each PATH entry. When caching is on, results are
 * stored, misses included.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZenraTra.General;

namespace ZenraTra.General
{
    public class ExecutableFinder
    {
        public static List<String> PathList { get; protected set; }
        public static List<String> Extensions { get; protected set; }

        static ExecutableFinder()
        {
            IEnumerable<String> PathsAll = new String[] { }.Concat(Environment.GetEnvironmentVariable("PATH").Split(';'));
            ExecutableFinder.PathList = new List<string>(PathsAll);

            IEnumerable<String> exS = new String[] { }.Concat(Environment.GetEnvironmentVariable("PATHEXT").Split(';').Where(e => e.StartsWith(".")));
            ExecutableFinder.Extensions = new List<string>(exS);
        }

        /// <summary>
        /// Maps each requested name to its result, with null for a miss, so a missing program is
        /// not searched for again until the cache is cleared.
        /// </summary>
        protected Dictionary<String, String> dictResolved = new Dictionary<string, string>();
        protected bool bUseCache = true;
        public ExecutableFinder()
        {

        }
        /// <summary>
        /// Turning the cache off also empties it, so turning it back on starts fresh.
        /// </summary>
        public bool UseCache
        {
            get { return bUseCache; }
            set
            {
                if (bUseCache != value)
                {
                    bUseCache = value;
                    if (!bUseCache)
                        ClearCache();
                }
            }
        }

        public void ClearCache()
        {
            dictResolved.Clear();
        }

        /// <summary>
        /// Builds a new list on each read, with the current directory first so it wins over any
        /// PATH entry.
        /// </summary>
        public List<String> Paths
        {
            get
            {
                List<String> lstPaths = new List<string>();
                lstPaths.Add(Environment.CurrentDirectory);
                lstPaths.AddRange(PathList);
                return lstPaths;
            }
        }

        public string Find(String sfn)
        {
            String sFinalPath = null;
            try
            {
                if (UseCache && dictResolved.ContainsKey(sfn))
                {
                    sFinalPath =  dictResolved[sfn];
                }
                else
                {
                    var sPath = Path.GetDirectoryName(sfn);
                    var sExt = Path.GetExtension(sfn);
                    // A name that includes a directory is resolved against the current directory,
                    // and found only when the file exists.
                    if (!String.IsNullOrEmpty(sPath))
                    {
                        sFinalPath = Path.GetFullPath(sfn);
                        if (!PathAndFileExist(sFinalPath))
                            sFinalPath = null;
                    }
                    else
                    {
                        var q = this.Paths;

                        if (String.IsNullOrEmpty(sExt))
                        {
                            // Every extension is tried in one directory before the search moves to
                            // the next. With PATHEXT ".COM;.EXE", the name "tool" checks tool.COM
                            // and then tool.EXE in the current directory, then each PATH directory
                            // in the same way.
                            IEnumerable <String> pe = q.SelectMany(p => Extensions, (path, extension) => Path.Combine(path, sfn + extension));
                            sFinalPath = pe.FirstOrDefault(PathAndFileExist);
                        }
                        else 
                        {
                            IEnumerable<String> p = q.Select(pth => Path.Combine(pth, sfn));
                            sFinalPath = p.FirstOrDefault(PathAndFileExist);
                        }
                    }

                    if (UseCache)
                        dictResolved[sfn] = sFinalPath;
                }
            }
            catch
            {
                // A name that makes a path call throw, such as one with invalid characters, counts
                // as a miss and is not cached.
                sFinalPath = null;
            }

            return sFinalPath;
        }

        protected bool PathAndFileExist(String sfn)
        {
            String sDir = Path.GetDirectoryName(sfn);
            if (!Directory.Exists(sDir))
                return false;
            return File.Exists(sfn);
        }
    }
}
