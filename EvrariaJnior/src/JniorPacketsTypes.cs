/*
 * Command byte values, the first byte of a packet's data. Parse casts it here and ToArray writes
 * it back. Many codes pair a request with the next value as its response, such as 0x0B and 0x0C.
 */
namespace Evraria.Jnior
{
	public enum JniorPacketsTypes
	{
		MonitorReceived = 0x01,
		ExternalMonitorReceived = 0x02,
		TextualResponse = 0x03,
		Request = 0x05,
		DateTimeResponse = 0x06,
		SetClock = 0x07,
		UsageMeterResponse = 0x08,
		Command = 0x0A,
		ReadRegistry = 0x0B,
		ReadRegistryResponse = 0x0C,
		WriteRegistry = 0x0D,
		WriteRegistryResponse = 0x0E,
		ListRegistry = 0x10,
		ListRegistryResponse = 0x11,
		ReadDevice = 0x15,
		ReadDeviceResponse = 0x16,
		SubscribeDevices = 0x19,
		EnumerateDevices = 0x1A,
		EnumerateDevicesReponse = 0x1B,
		LoginResponse = 0x7D,
		SendLogin = 0x7E,
		NonceResponse = 0x7F,
		NonceRequest = 0x80,
		CustomCommandResponse = 0xFE,
		CustomCommand = 0xFF,
	}
}
