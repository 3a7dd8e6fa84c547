namespace mivevio.reader.api.Apdu
{
    using mivevio.reader.api.Apdu.Commands;
    using mivevio.reader.api.Model;

    /// <summary>
    /// SELECT commands for the reader service: by application name, or by file id (two bytes,
    /// P1 02) or path from the MF (more bytes, P1 08); no answer data is asked for.
    /// </summary>
    public static class SmartCardApduBuilder
    {
        public static SmartCardApduCommand GetSelectFileCommand(string name)
        {
            var select = new SelectCommand(SelectCommand.SelectionMode.SelectByDfName, SelectCommand.FileOccurrence.First, SelectCommand.FileControlInformation.NoResponseData, name);
            return Build(select.P1, select.Data);
        }

        public static SmartCardApduCommand GetSelectFileCommand(byte[] path)
        {
            return Build((byte)(path != null && path.Length > 2 ? 0x08 : 0x02), path);
        }

        private static SmartCardApduCommand Build(byte p1, byte[] data)
        {
            return new SmartCardApduCommand()
            {
                CLA = 0x00, UseCLA = true,
                INS = 0xA4, UseINS = true,
                P1 = p1, UseP1 = true,
                P2 = 0x0C, UseP2 = true,
                Data = data, UseData = true
            };
        }
    }
}
