/*
 * Base for a handler bound to one room variable name, which it sends and reacts to.
 */
namespace Network
{
    public abstract class RoomVariableHandler
    {
        public string roomVariableName;

        public abstract void SendRoomVariable();

        public abstract void OnRoomVariableChanged();

        public RoomVariableHandler(string n)
        {
            roomVariableName = n;
        }
    }
}
