/*
 * Builds service-to-client messages for one app instance and publishes them through an injected
 * communications server. Every public method follows the same recipe. It stamps an Origin of
 * Sender.Service with the stored instance id, addresses the client side, starts from an empty
 * Message, sets the action type, overwrites the payload with the CommsType member's name, clears
 * Ack and calls Publish. The methods differ only in the CommsType used and in whether device
 * information or metadata is attached. Nothing changes after construction, so the methods may be
 * called in any order.
 */
using System;
using Velbebex.Communications.Common.Enums;
using Velbebex.Communications.Common.Interfaces;
using Velbebex.Communications.Common.Models;
using Velbebex.Communications.Server.Interfaces;

namespace Velbebex.Communications.SendToClient
{
    public class ServerToClient : IServerToClient
    {
        /// <summary>
        /// Stored without a null check, so a null server only shows up when a method reaches
        /// Publish.
        /// </summary>
        private readonly ICommunicationsServer _server;
        /// <summary>
        /// Copied into the Origin of every message this class publishes.
        /// </summary>
        private readonly Guid _appInstanceId;

        public ServerToClient(ICommunicationsServer server, Guid appInstanceId)
        {
            _server = server;
            _appInstanceId = appInstanceId;
        }

        public void DeviceConnect(DeviceInformation deviceInfo)
        {
            var commsType = CommsType.DeviceConnect;
            var origin = new Origin(Sender.Service, _appInstanceId);
            var destination = new Destination(Sender.Client);
            var clientCommunication = new ClientCommunication
            {
                MessageOrigin = origin,
                MessageDestination = destination,
                Message = new Message(string.Empty),
                DeviceInfo = deviceInfo
            };

            clientCommunication.CommsType = new ActionType(commsType);
            // Enum.GetName gives the member's name, so a connect message carries the payload
            // "DeviceConnect" in place of the empty string passed to Message.
            clientCommunication.Message.Payload = Enum.GetName(typeof(CommsType), commsType);
            // Ack is cleared explicitly before publishing, as in every other method here.
            clientCommunication.Ack = null;
            _server.Publish(clientCommunication);
        }

        public void DeviceDisconnect()
        {
            var commsType = CommsType.DeviceDisconnect;
            var origin = new Origin(Sender.Service, _appInstanceId);
            var destination = new Destination(Sender.Client);
            var clientCommunication = new ClientCommunication
            {
                MessageOrigin = origin,
                MessageDestination = destination,
                Message = new Message(string.Empty),
                DeviceInfo = new DeviceInformation(string.Empty, string.Empty, false)
            };

            clientCommunication.CommsType = new ActionType(commsType);
            clientCommunication.Message.Payload = Enum.GetName(typeof(CommsType), commsType);
            clientCommunication.Ack = null;
            _server.Publish(clientCommunication);
        }

        /// <summary>
        /// Same as DeviceConnect, but the caller's metadata is attached under the Metadata type.
        /// </summary>
        public void GarrarioMetaData(RequestMetaData metaData)
        {
            var commsType = CommsType.Metadata;
            var origin = new Origin(Sender.Service, _appInstanceId);
            var destination = new Destination(Sender.Client);
            var clientCommunication = new ClientCommunication
            {
                MessageOrigin = origin,
                MessageDestination = destination,
                Message = new Message(string.Empty),
                MetaData = metaData
            };

            clientCommunication.CommsType = new ActionType(commsType);
            clientCommunication.Message.Payload = Enum.GetName(typeof(CommsType), commsType);
            clientCommunication.Ack = null;
            _server.Publish(clientCommunication);
        }

        /// <summary>
        /// Unlike the other methods, the message type comes from the caller, so any CommsType can
        /// be published through this path.
        /// </summary>
        public void BringToForeground(CommsType actionType)
        {
            var origin = new Origin(Sender.Service, _appInstanceId);
            var destination = new Destination(Sender.Client);
            var clientCommunication = new ClientCommunication
            {
                MessageOrigin = origin,
                MessageDestination = destination,
                Message = new Message(string.Empty)
            };

            clientCommunication.CommsType = new ActionType(actionType);
            // If actionType is not a defined CommsType member, Enum.GetName returns null and the
            // payload is null.
            clientCommunication.Message.Payload = Enum.GetName(typeof(CommsType), actionType);
            clientCommunication.Ack = null;
            _server.Publish(clientCommunication);
        }

        public void CloseApplication()
        {
            var origin = new Origin(Sender.Service, _appInstanceId);
            var destination = new Destination(Sender.Client);
            var commsType = CommsType.CloseApp;

            // No device information or metadata is attached, so the message carries only routing,
            // type and payload.
            var clientCommunication = new ClientCommunication
            {
                MessageOrigin = origin,
                MessageDestination = destination,
                Message = new Message(string.Empty)
            };

            clientCommunication.CommsType = new ActionType(commsType);
            clientCommunication.Message.Payload = Enum.GetName(typeof(CommsType), commsType);
            clientCommunication.Ack = null;
            _server.Publish(clientCommunication);
        }
    }
}
