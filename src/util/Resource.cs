/*
 * Describes one resource entry as a serializable bag of plain properties: name, URL, file path,
 * folder flag, last-modified time and a runtime-added flag.
 */
using System;

namespace lib.util
{
  /// <summary>
  /// Serializable lets a Resource be copied by value through serialization, so every field must
  /// stay of a serializable type.
  /// </summary>
  [Serializable]  
  public class Resource
  {
    private string _Name;
    private string _Url;
    private string _FilePath;
    private bool _IsFolder;
    private DateTime _LastModified;
    private bool _AddedAtRuntime;
    
    #region Gettter/Setter

    public string Name
    {
    	  get { return _Name; }
    	  set { _Name = value; }
    }
    	
    public string Url
    {
    	  get { return _Url; }
    	  set { _Url = value; }
    }
    
    public string FilePath
    {
    	  get { return _FilePath; }
    	  set { _FilePath = value; }
    }
    
    public bool IsFolder
    {
    	  get { return _IsFolder; }
    	  set { _IsFolder = value; }
    }
    
    public DateTime LastModified
    {
    	  get { return _LastModified; }
    	  set { _LastModified = value; }
    }
    
    /// <summary>
    /// Like the other properties, this only reads or writes its backing field, with no checks.
    /// </summary>
    public bool AddedAtRuntime
    {
    	  get { return _AddedAtRuntime; }
    	  set { _AddedAtRuntime = value; }
    }
    #endregion
  }
}
