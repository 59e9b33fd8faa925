namespace SELSALIO.Game.Common.Card
{
    /// <summary>
    /// A card's value, (id - 1) % 13 + 2 (LGMCard): 2..10, then jack 11, queen 12, king 13, ace 14; 0 is none.
    /// </summary>
    public enum LGCardValue
    {
        LGCardValueNone = 0,
        LGCardValueJack = 11,
        LGCardValueQueen = 12,
        LGCardValueKing = 13,
        LGCardValueAce = 14
    }
}
