using UnityEngine;


/// <summary>
/// Holds free space values filled in elsewhere; AvailableMBAsInt only returns freeMB.
/// </summary>
public class DiskSpace : MonoBehaviour
{
  public long freeBytes;
  public int freeMB;

  public int AvailableMBAsInt()
  {
    return freeMB;
  }


}
