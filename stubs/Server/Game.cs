// Stand-in for the game's server: what a table's game does for the table's flow (Nardi now; Durak's relay can join it).
using System.Xml.Linq;

abstract class Game
{
    public Table Table;
    public Session[] Players;

    // After game_begin.
    public abstract void Start();

    // /table/turn of a place: the answer.
    public abstract XElement Turn(int place, XElement turn);

    // The place left or ran out of time: it loses, the game ends (Table.EndGame).
    public abstract void Lose(int place);

    // The user's <game/> and the table's <game/> in an enter's context.
    public virtual XElement UserGame(int place) => Xml.El("game");
    public virtual XElement GameData(Session to) => Xml.El("game", ("run", 1));
    // A distributed game's recovery data in an enter's <data/>: its id attribute and RecoverData.
    public virtual object Recover(Session to) => null;

    // Pushes a member re-entering still owes an answer to.
    public virtual void Owed(Session s) { }

    // Every second.
    public virtual void Tick() { }
}
