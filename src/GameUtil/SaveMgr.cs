/*
 * Provides the game's single save manager and its one local save target, which the managers here
 * use for stored flags.
 */
using Util;

namespace GameUtil
{
  public class SaveMgr : BaseSaveMgr<SaveTarget>
  {
    public static readonly SaveMgr Instance = new SaveMgr();

    private SaveMgr() { }
  }

  public class SaveTarget : BaseSaveTarget<SaveTarget>
  {
    public static readonly SaveTarget LOCAL_SAVE_01 = new SaveTarget("Local Save 01", "local_01");

    private SaveTarget(string name, string path) : base(name, path)
    {
    }
  }
}
