/*
 * Unity component that stores one integer id and exposes it unchanged.
 */
using UnityEngine;

public class GstoryKeepClass : MonoBehaviour
{
  public int gstoryId;

  public int GstoryId
  {
    get
    {
      return gstoryId;
    }
    set
    {
      gstoryId = value;
    }
  }
}
