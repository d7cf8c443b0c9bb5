/*
 * Reads an exception's HResult through reflection: it finds the instance property of that name
 * among public and non-public members and casts its value to int.
 */
using System;
using System.Linq;
using System.Reflection;

namespace ZenraTra.General
{
  public static class ExceptionExtensions
  {
    public static int HResultPublic (this Exception exception)
    {
      PropertyInfo pi = exception.GetType().GetProperties(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance)
                          .Where(z => z.Name.Equals("HResult"))
                          .First();
      return (int)(pi.GetValue(exception, null));
    }
  }    
}
