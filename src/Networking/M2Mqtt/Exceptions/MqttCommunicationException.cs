/*
 * An exception subclass that carries no message, error code or extra data, so only its type tells
 * it apart.
 */
using System;
using Et.Networking.M2Mqtt;

namespace Et.Networking.M2Mqtt.Exceptions
{
    public class MqttCommunicationException : Exception
    {
        public MqttCommunicationException()
            : base()
        {
        }
    }
}
