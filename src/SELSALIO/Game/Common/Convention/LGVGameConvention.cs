using SELSALIO.Common;

namespace SELSALIO.Game.Common.Convention
{
    /// <summary>
    /// The form of a new table's rules (LGVDurakConvention, LGVNardidConvention): the game's adapter shows it
    /// to the table's creator, and its Create hands the model to m_adapter.gameApplyConvention.
    /// </summary>
    public class LGVGameConvention : LGVGameObject
    {
        public LGGameBase m_adapter;
        public LGMGameConvention m_model;

        public void create()
        {
            onCreate();
        }

        public void show()
        {
            unHide();
        }

        public void destroy()
        {
            NGUITools.Destroy(gameObject);
        }
    }
}
