/*
 * Panel model that keeps left and right colours as a complementary pair and left and right
 * selection as linked opposite flags. It asks the attached view to update after each change.
 * destroy only detaches the view and does not free it.
 */
using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common;
using SELSALIO.Game.Nardi.Place;

namespace SELSALIO.Game.Nardi
{
    /**
    * LGMNardiPanel - панель управления для 2 игроков (все находится не доской но за пределами)
    */
     
    public class LGMNardiPanel : LGMGameObject
    {
        public LGMNardi m_nardi;
        
        #region ACCESSORS
        
        private LGVNardiPanel _m_view; // вьюшка
        /// <summary>
        /// The old view is detached only if it still points at this model, and both views are then
        /// refreshed. The new view's m_model is not set here.
        /// </summary>
        public LGVNardiPanel m_view {
            get {
                return _m_view;
            }
            set {
                if( _m_view == value ) return;
                LGVNardiPanel oldValue = m_view;
                _m_view = value;
                if( oldValue!=null && oldValue.m_model == this ) {
                    oldValue.m_model = null;
                    oldValue.update();
                }
                if( m_view!=null ) {
                    m_view.update();
                }
            }
        }
        
        private int _m_colorLeft; // цвет левого игрока
        public int m_colorLeft {
            get {
                return _m_colorLeft;
            }
            // 0 and the current value are ignored. 1 makes the right colour 2, and any other value
            // normalises to left 2 and right 1, so setting 5 gives left 2, right 1.
            set {
                if( _m_colorLeft == value ) return;
                if( value == 0 ) return;
                _m_colorLeft = value;
                if( _m_colorLeft == 1 ) _m_colorRight = 2;
                else {
                    _m_colorLeft = 2;
                    _m_colorRight = 1;
                }
                if( m_view!=null ) {
                    m_view.update();
                }
            }
        }
        
        private int _m_colorRight; // цвет правого игрока
        public int m_colorRight {
            get {
                return _m_colorRight;
            }
            // Mirror of m_colorLeft: 1 makes the left colour 2, and any other non-zero value gives
            // right 2 and left 1.
            set {
                if( _m_colorRight == value ) return;
                if( value == 0 ) return;
                _m_colorRight = value;
                if( _m_colorRight == 1 ) _m_colorLeft = 2;
                else {
                    _m_colorLeft = 1;
                    _m_colorRight = 2;
                }
                if( m_view!=null ) m_view.update();
            }
        }
        
        private bool _m_selectLeft;
        public bool m_selectLeft {
            get {
                return _m_selectLeft;
            }
            set {
                // Any assignment that changes one side sets the other side to the opposite, so
                // after it exactly one side is selected.
                if( _m_selectLeft == value ) return;
                _m_selectLeft = value;
                _m_selectRight = !value;
                if( m_view!=null ) m_view.update();
            }
        }
        
        private bool _m_selectRight;
        public bool m_selectRight {
            get {
                return _m_selectRight;
            }
            set {
                if( _m_selectRight == value ) return;
                _m_selectLeft = !value;
                _m_selectRight = value;
                if( m_view!=null ) m_view.update();
            }
        }
        
        #endregion
        
        #region AFTER CREATION
        
        /// <summary>
        /// The setters ignore 0 and unchanged values, so a new panel starts with both colours 0 and
        /// neither side selected.
        /// </summary>
        public LGMNardiPanel() {
            m_nardi = null;
            m_view = null;
            m_colorLeft = 0;
            m_colorRight = 0;
            m_selectLeft = false;
            m_selectRight = false;
        }
        
        #endregion
        
        #region CREATION/DESTOYING
        
        public override bool create() { // без явного создания
            return true;
        }
        
        public override void destroy() {
            if( m_view!=null ) { // НЕ освобождаем со сцены
                if( m_view.m_model == this ) { // если вьюшка ссылается на нас
                    m_view.m_model = null; // отсоединяем вьюшку от модели (освобождаем вьюшку)
                }
                m_view = null; // освобождаем модель от вьюшки
            }
        }
        
        /// <summary>
        /// Writes the fields directly because the linked setters cannot leave both sides
        /// unselected.
        /// </summary>
        public void clean() {
            _m_selectLeft = false;
            _m_selectRight = false;
            if( m_view!=null ) m_view.update();
        }
        #endregion
        
    }
}
