/*
 * Keeps a session pointer beside the base handle, which stays null and owning, so disposal does
 * not free the session.
 */
using System.Runtime.CompilerServices;

public class NativeSessionHolder : NativeHandleBase
{
	protected unsafe NativeSession* SessionPointer;

	public unsafe NativeSessionHolder(NativeSession* session)
	{
		SessionPointer = session;
	}

	public unsafe NativeSession* GetSession()
	{
		return SessionPointer;
	}

	[SpecialName]
	public unsafe NativeSession* Session()
	{
		return GetSession();
	}
}
