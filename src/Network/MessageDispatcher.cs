/*
 * A single shared registry that routes SmartFoxServer events to listeners by name and sends
 * requests out. It keeps three separate maps: public messages keyed by the event's message
 * parameter, room variables keyed by variable name, and extension commands keyed by the event's
 * cmd parameter. Each Dispatch method takes the matching server event and invokes whatever
 * delegate is registered. The send methods, except SendRoomVariable, do nothing without a joined
 * room and choose the request form by GameManager.userType.
 */
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Network
{
    public class MessageDispatcher
    {
        private Dictionary<string, Action<BaseEvent>> messenger_dict = new Dictionary<string, Action<BaseEvent>>();
        private Dictionary<string, Action<Sfs2X.Entities.Variables.RoomVariable>> messenger_var = new Dictionary<string, Action<Sfs2X.Entities.Variables.RoomVariable>>();
        private Dictionary<string, Action<BaseEvent>> messenger_extension = new Dictionary<string, Action<BaseEvent>>();

        private MessageDispatcher()
        {
        }

        /// <summary>
        /// Backed by a static readonly field, and the constructor is private, so this is the only
        /// instance.
        /// </summary>
        public static MessageDispatcher Instance
        {
            get
            {
                return instance_;
            }
        }

        public void AddMessageListener(string eventType, Action<BaseEvent> Handler)
        {

            if (!messenger_dict.ContainsKey(eventType))
            {
                // Seeding with an empty delegate keeps the entry non-null even after every real
                // handler is removed, so DispatchMessage can invoke it without a null check.
                messenger_dict[eventType] = delegate { };
            }
            messenger_dict[eventType] += Handler;
        }
        public void RemoveMessageListener(string eventType, Action<BaseEvent> Handler)
        {

            if (messenger_dict.ContainsKey(eventType))
            {
                messenger_dict[eventType] -= Handler;
            }
        }

        public void DispatchMessage(BaseEvent evt)
        {
            // The message parameter is cast to string and used as the key; names with no entry are
            // ignored.
            string message = (string)evt.Params["message"];
            if (messenger_dict.ContainsKey(message))
            {
                messenger_dict[message](evt);
            }
            else
            {
                return;
            }
        }

        public void SendPublicMessage(string messe)
        {
            if (SmartfoxManager.instance.myRoom == null)
            {
                return;
            }
            // userType 3 passes myRoom explicitly as the target; any other type leaves out the
            // room argument.
            if (GameManager.userType == 3)
            {
                SmartfoxManager.instance.sfs.Send(new Sfs2X.Requests.PublicMessageRequest(messe, null, SmartfoxManager.instance.myRoom));
            }
            else
            {
                SmartfoxManager.instance.sfs.Send(new Sfs2X.Requests.PublicMessageRequest(messe));
            }
        }

        public void SendPublicMessageWithData(string messe, ISFSObject obj)
        {
            if (SmartfoxManager.instance.myRoom == null)
            {
                return;
            }

            if (GameManager.userType == 3)
            {
                SmartfoxManager.instance.sfs.Send(new Sfs2X.Requests.PublicMessageRequest(messe, obj, SmartfoxManager.instance.myRoom));
            } else
            {
                SmartfoxManager.instance.sfs.Send(new Sfs2X.Requests.PublicMessageRequest(messe, obj));
            }
        }

        public void SendRoomVariable(Sfs2X.Entities.Variables.RoomVariable _room)
        {
            // Unlike the other send methods, this one does not check for a joined room.
            SmartfoxManager.instance.sfs.Send(new Sfs2X.Requests.SetRoomVariablesRequest(new Sfs2X.Entities.Variables.RoomVariable[] { _room }));
        }

        public void AddRoomVarListener(string eventType, Action<Sfs2X.Entities.Variables.RoomVariable> Handler)
        {

            // Not seeded with an empty delegate, so removing the last handler leaves a null entry;
            // DispatchRoomVarChanges checks for it.
            if (messenger_var.ContainsKey(eventType))
            {
                messenger_var[eventType] += Handler;
            }
            else
            {
                messenger_var[eventType] = Handler;
            }

        }
        public void RemoveRoomVarListener(string eventType, Action<Sfs2X.Entities.Variables.RoomVariable> Handler)
        {

            if (messenger_var.ContainsKey(eventType))
            {
                messenger_var[eventType] -= Handler;
            }

        }

        public Sfs2X.Entities.Variables.RoomVariable GetRoomVariable(string variable_name)
        {
            return SmartfoxManager.instance?.myRoom?.GetVariable(variable_name);
        }

        public int GetControllerSessionId()
        {
            // Returns 0 when the manager, the room or the variable is missing, so callers cannot
            // tell a missing id from a stored 0.
            var room = SmartfoxManager.instance?.myRoom?.GetVariable("controller_session_id");
            if (room != null)
            {
                return room.GetIntValue();
            }

            return 0;
        }

        public void DispatchRoomVarChanges(BaseEvent evt)
        {
            // For each changed name that has a listener, the value is read again from the room,
            // not from the event; a null delegate or a variable no longer in the room skips the
            // call.
            var modified_vars = (List<string>)evt.Params["changedVars"];
            foreach (var var_name in modified_vars)
            {
                if (messenger_var.ContainsKey(var_name))
                {
                    var val = GetRoomVariable(var_name);
                    if (messenger_var[var_name] != null && val != null)
                    {
                        messenger_var[var_name](val);
                    }
                }
            }
        }

        public void AddCommandListener(string eventType, Action<BaseEvent> Handler)
        {

            if (messenger_extension.ContainsKey(eventType))
            {
                messenger_extension[eventType] += Handler;
            }
            else
            {
                messenger_extension[eventType] = Handler;
            }

        }
        public void RemoveCommandListener(string eventType, Action<BaseEvent> Handler)
        {

            if (messenger_extension.ContainsKey(eventType))
            {
                messenger_extension[eventType] -= Handler;
            }

        }

        public void DispatchCommand(BaseEvent evt)
        {
            string ext_command = (string)evt.Params["cmd"];
            if (messenger_extension.ContainsKey(ext_command))
            {
                // ?.Invoke covers the null entry left after the last command listener is removed;
                // unknown commands are ignored.
                messenger_extension[ext_command]?.Invoke(evt);
                return;
            }
            else
            {
                return;
            }
        }

        public void SendExtensionRequest(string command, ISFSObject obj)
        {
            if (SmartfoxManager.instance.myRoom == null)
            {
                return;
            }

            if (GameManager.userType == 3)
            {
                // The final false is the ExtensionRequest UDP flag, so the command goes over the
                // regular connection.
                SmartfoxManager.instance.sfs.Send(new Sfs2X.Requests.ExtensionRequest(command, obj, SmartfoxManager.instance.myRoom, false));
            }
            else
            {
                SmartfoxManager.instance.sfs.Send(new Sfs2X.Requests.ExtensionRequest(command, obj, null, false));
            }
            Debug.Log("Extension Response send");
        }

        private static readonly MessageDispatcher instance_ = new MessageDispatcher();
    }

}
