/*
 * Single shared instance that turns XSD file names into full paths below a root folder and checks
 * that the files exist. The first Create call fixes the instance; later Create calls ignore their
 * argument and return it, and Current throws until one has run. The root is either a folder
 * canonicalized once at construction or a delegate evaluated again on every RootFolder read, so a
 * delegate root can change between calls.
 */
using System;
using System.IO;
using Renletec.Common.Utility;

namespace Renletec.Common.Xml
{
  public class XsdPathResolver
  {
    private XsdPathResolver(string xsdRootFolder)
    {
      m_xsdRootFolder = xsdRootFolder.Canonicalize(true);
      m_xsdRootDelegate = null;
    }

    private XsdPathResolver(Func<string> xsdRootDelegate)
    {
      m_xsdRootFolder = string.Empty;
      m_xsdRootDelegate = xsdRootDelegate;
    }

    #region properties
    public static XsdPathResolver Current
    {
      get
      {
        if (null == s_instance)
          throw new InvalidOperationException("Instance not intialized");
        return s_instance;
      }
    }

    public string RootFolder
    {
      get
      {
        return null == m_xsdRootDelegate
          ? m_xsdRootFolder
          : m_xsdRootDelegate.Invoke().Canonicalize(true);
      }
    }
    #endregion

    #region methods
    public static XsdPathResolver Create(string xsdRootFolder)
    {
      if (null == s_instance)
      {
        s_instance = new XsdPathResolver(xsdRootFolder);
      }
      return s_instance;
    }

    public static XsdPathResolver Create(Func<string> xsdRootDelegate)
    {
      if (null == s_instance)
      {
        s_instance = new XsdPathResolver(xsdRootDelegate);
      }
      return s_instance;
    }

    public string GetXsdPath(string xsdFileName)
    {
      var filePath = RootFolder.Combine(xsdFileName);
      // A missing file throws FileNotFoundException carrying the full path. XsdFileExists makes
      // the same check without throwing.
      if (!File.Exists(filePath))
        throw new FileNotFoundException(filePath);
      return filePath;
    }

    public bool XsdFileExists(string xsdFileName)
    {
      return File.Exists(RootFolder.Combine(xsdFileName));
    }
    #endregion

    #region fields
    private string m_xsdRootFolder;
    private Func<string> m_xsdRootDelegate;
    private static XsdPathResolver s_instance;
    #endregion
  }
}
