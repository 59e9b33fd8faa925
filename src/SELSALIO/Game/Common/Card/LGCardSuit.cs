namespace SELSALIO.Game.Common.Card
{
    /// <summary>
    /// A card's suit, (id - 1) / 13 + 1 (LGMCard); 0 is none (a gap or an unknown card).
    /// </summary>
    public enum LGCardSuit
    {
        LGCardSuitNone = 0,
        LGCardSuitSpades = 1,
        LGCardSuitClubs = 2,
        LGCardSuitDiamonds = 3,
        LGCardSuitHearts = 4
    }
}
