/*
 * Keeps a global key-value list saved as one JSON string under FREE_KEY through PrimitiveSaver.
 * The singleton's constructor loads the list. save(key, value) changes it in memory and marks it
 * dirty, and save() writes it only when dirty. Values are stored as strings, and the typed loaders
 * parse them back.
 */
using UnityEngine;


namespace ralderix
{
  //pakcage to save a list of key-value pairs
  public class FreeSaver
  {
    private const string FREE_KEY = "free_data";

    //only save when need to
    private static bool isChanged = false;
    private static FreeSaver mInstance;
    /// <summary>
    /// Static, so every construction of FreeSaver replaces it with freshly loaded data.
    /// </summary>
    private static SaveKeyValueList listKeyValue = new SaveKeyValueList();

    public FreeSaver()
    {
      // When FromJson returns null, an empty list is used instead.
      string json = PrimitiveSaver.loadString( FREE_KEY, string.Empty );
      listKeyValue = JsonUtility.FromJson<SaveKeyValueList>( json );
      if ( listKeyValue == null )
        listKeyValue = new SaveKeyValueList();
    }

    public static FreeSaver instance
    {
      get
      {
        if ( mInstance == null )
          mInstance = new FreeSaver();
        return mInstance;
      }
    }

    public string GetAllStringData()
    {
      string json = PrimitiveSaver.loadString( FREE_KEY, string.Empty );
      return json;
    }

    //save in dictionary
    public void save( string pkey, object pValue )
    {
      // Overwrites the first entry with that key or appends a new one, so keys added here stay
      // unique.
      bool lIsAvailableKey = false;
      for ( int i = 0; i < listKeyValue.data.Count; i++ )
      {
        if ( listKeyValue.data[i].key == pkey )
        {
          lIsAvailableKey = true;
          isChanged = true;
          listKeyValue.data[i].value = pValue.ToString();
          return;
        }
      }

      if ( !lIsAvailableKey )
      {
        isChanged = true;
        listKeyValue.data.Add( new SaveKeyValue { key = pkey, value = pValue.ToString() } );
      }
    }


    //load from dictionary
    public string load( string pkey, string pDefault = "" )
    {
      // Linear scan; returns pDefault when the key is absent.
      for ( int i = 0; i < listKeyValue.data.Count; i++ )
      {
        if ( listKeyValue.data[i].key == pkey )
          return listKeyValue.data[i].value;
      }

      return pDefault;
    }

    //load int key-value
    public int loadInt( string pkey, int pDefault = -1 )
    {
      for ( int i = 0; i < listKeyValue.data.Count; i++ )
      {
        if ( listKeyValue.data[i].key == pkey )
        {
          // TryParse sets pDefault to 0 on failure, so an unparsable stored value returns 0, not
          // the caller's default; loadFloat gives 0 and loadBool false the same way.
          int.TryParse( listKeyValue.data[i].value, out pDefault );
          return pDefault;
        }
      }

      return pDefault;
    }

    public float loadFloat( string pkey, float pDefault = -1 )
    {
      for ( int i = 0; i < listKeyValue.data.Count; i++ )
      {
        if ( listKeyValue.data[i].key == pkey )
        {
          float.TryParse( listKeyValue.data[i].value, out pDefault );
          return pDefault;
        }
      }

      return pDefault;
    }

    public bool loadBool( string pkey, bool pDefault = false )
    {
      for ( int i = 0; i < listKeyValue.data.Count; i++ )
      {
        if ( listKeyValue.data[i].key == pkey )
        {
          bool.TryParse( listKeyValue.data[i].value, out pDefault );
          return pDefault;
        }
      }

      return pDefault;
    }

    //call save() when finish changing.
    public void save()
    {
      // isChanged is static, so a change made through any instance makes this write.
      if ( isChanged )
      {
        isChanged = false;
        string jsonString = JsonUtility.ToJson( listKeyValue );
        PrimitiveSaver.save( FREE_KEY, jsonString );
      }
    }

    /// <summary>
    /// Creates the singleton ahead of first use without returning it.
    /// </summary>
    public static void NewInstance()
    {
      if ( mInstance == null )
        mInstance = new FreeSaver();
    }
  }
}
