// Stand-in for Ultimate Mobile's UM_ConnectionState.
public enum UM_ConnectionState
{
	UNDEFINED,
	CONNECTING,
	CONNECTED,
	DISCONNECTED
}
