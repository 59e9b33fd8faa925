/*
 * Holds the nardi table settings on top of the shared game convention and maps them to and from
 * LGData attributes. The adapter's game id decides which attributes are read and written: the long
 * variant carries only the mars flag, and the other variant carries the score limit and the
 * upstake flag. loadDefault either applies a stored convention through loadConvention or fills the
 * fields with fixed defaults.
 */
using System;
using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Convention;

namespace SELSALIO.Game.Nardi.Convention
{
    /**
    * LGMNardiConvention Модель конвенции нард
    */
     
    public class LGMNardiConvention : LGMGameConvention
    {

        #region VARIABLE
        
        public int m_color; // задавать цвет фишек
        public bool m_colorChange; // изменение цветов фишек
        public bool m_mars; // правило "Марс" для длинных нард
        public int m_winsNumber; // количество выигрышей для коротких нард
        public bool m_dave; // "Оставлять вечером" - удваивать ставу в короткоих нардах
        
        #endregion

        #region AFTER CREATION

        public LGMNardiConvention() {
            m_color = 1;
            m_colorChange = false;
            m_mars = false;
            m_winsNumber = 1;
            m_dave = false;
        }
        
        // возвращает true если длинные нарды
        public bool isLong() {
            return m_adapter.gameId() == 7;
        }
        
        // возвращает true если короткие нарды
        public bool isShort() {
            return m_adapter.gameId() == 6;
        }

        #endregion
        #region PROTECTED
        
        /// <summary>
        /// Reads the attributes that doSaveConvention writes. A colour of 1 stays 1 and any other
        /// value becomes 2, so a stored 0 or 3 both load as 2.
        /// </summary>
        protected sealed override void doLoadConvention( LGData d ) {
            m_color = ( d.attrInt( "color" ) == 1 ) ? 1 : 2;
            m_colorChange = d.attrBool( "swapsides" );
            // Only the current variant's attributes are read, so the other variant's fields keep
            // their previous values.
            if( isLong() ) m_mars = d.attrBool( "mars" );
            else {
                m_winsNumber = d.attrInt( "maxscore" );
                m_dave = d.attrBool( "upstake" );
            }
        }
        
        protected sealed override void doSaveConvention( LGData d ) {
            // insurance, team_size and teams are always written with fixed values, and this class
            // has no fields for them.
            d.attrAddInt( "insurance", 0 );
            d.attrAddInt( "team_size", 1 );
            d.attrAddStr( "teams", String.Empty );
            d.attrAddInt( "color", ( m_color == 1 ) ? 1 : 2 );
            d.attrAddBool( "swapsides", m_colorChange );
            if( isLong() ) d.attrAddBool( "mars", m_mars );
            else {
                d.attrAddInt( "maxscore", m_winsNumber );
                d.attrAddBool( "upstake", m_dave );
            }
        }
        
        /// <summary>
        /// Default stake is one chip at price 2500, so m_bet comes out as 2500.
        /// </summary>
        private void setDefaultBet() {
            m_chipPrice = 2500;
            m_chipCount = 1;
            m_bet = m_chipPrice * m_chipCount;
        }
        
        #endregion 
        #region MODE DEFAULT
        
        public override void loadDefault() {
            LGData savedConvention = restoreConvention();
            if( savedConvention!=null ) {
                loadConvention( savedConvention );
                // With mars on in the long variant the chip count becomes 2, so a price of 2500
                // gives a bet of 5000. In the other variant the chip count is kept and only the
                // bet is recomputed.
                if( isLong() ) m_chipCount = m_mars ? 2 : 1;
                m_bet = m_chipPrice * m_chipCount;
            }
            else {
                // When no convention is stored, the common settings get fixed defaults and the
                // variant fields go back to the constructor's values.
                m_name = String.Empty;
                m_placeCount = 2; // два игрока
                setDefaultBet();
                m_fee = 11;
                m_timeTurn = 20;
                m_timeGame = 60;
                m_password = String.Empty;
                m_private = false;
                m_watch = true;
                // специальные
                m_color = 1;
                m_colorChange = false;
                m_mars = false;
                m_winsNumber = 1;
                m_dave = false;
            }
        }
        
        #endregion MODE DEFAULT
        
    }
}
