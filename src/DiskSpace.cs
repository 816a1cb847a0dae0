using System.IO;
using UnityEngine;


/// <summary>
/// Holds the free space of the data folder's drive, read again on each AvailableMBAsInt.
/// </summary>
public class DiskSpace : MonoBehaviour
{
  public long freeBytes;
  public int freeMB;

  public int AvailableMBAsInt()
  {
    freeBytes = new DriveInfo(Application.persistentDataPath).AvailableFreeSpace;
    freeMB = (int)(freeBytes / 1000000);
    return freeMB;
  }


}
