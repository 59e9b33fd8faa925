// The component of the prefab "LGVModalExit" (the exit question LGSLobby opens with modalShow).
public class LGVModalExit : LGVExitGame
{
}
