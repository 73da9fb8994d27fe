/*
 * Writes a four-digit PIN to the device, one digit per command. OnStart validates the text and
 * sends the first digit to address "016". Each echo then sends the next digit to the next address.
 * After all four are written, Tune.PIN is updated and success is reported.
 */
using System;
using _zenteRo;
using _123Helpers;
using _melnoTia.Model;

namespace _melnoTia.Service
{
    public class PINServiceCommand : TuneServiceCommand
    {
        private SystemLog _log = new SystemLog(typeof(PINServiceCommand));
        /// <summary>
        /// Device addresses for the PIN digits, from first to last.
        /// </summary>
        private string[] addresses = new string[] { "016", "017", "018", "019" };

        private string newPIN;
        private int digitNr;

        public PINServiceCommand(TunePlus tune, DeviceConnection connection, int timeOut) :
            base(tune, connection, TuneServiceCommandEnum.SetPIN, timeOut)
        {
        }

        public override void OnStart(string newPIN, Action<Exception> callback)
        {
            _callback = callback;

            // Validation failures call the callback directly and send nothing. "0123" passes the
            // length and parse checks but fails the range check, because it parses to 123.
            if (newPIN.Length != 4)
            {
                callback(new Exception("PIN is not 4 digits"));
                return;
            }

            int value;
            if (!Int32.TryParse(newPIN, out value))
            {
                callback(new Exception("PIN is not 4 digits"));
                return;
            }

            if (value < 1000 || value > 9999)
            {
                callback(new Exception("PIN is invalid"));
                return;
            }

            digitNr = 0;
            this.newPIN = newPIN;

            string hexDigit = BaseServiceCommand.GetHexInt(newPIN[digitNr]);
            string commandText = BaseServiceCommand.GetCommand(addresses[digitNr], hexDigit);

            base.OnStart(commandText, callback);
        }

        public override void OnReceivedCommandEcho()
        {
            // digitNr counts confirmed digits, so the fourth echo means every digit has been
            // written.
            digitNr++;

            if (digitNr < 4)
            {
                // Pause 50 ms between digit writes.
                System.Threading.Thread.Sleep(50);
                string hexDigit = BaseServiceCommand.GetHexInt(newPIN[digitNr]);
                string commandText = BaseServiceCommand.GetCommand(addresses[digitNr], hexDigit);
                WriteCommand(commandText);
            }
            else
            {
                _log.Trace("Succesfully wrote new PIN");
                this.Tune.PIN = newPIN;
                this.OnSuccess();
            }
        }

        /// <summary>
        /// Prefixes every failure message so the callback can tell it came from the PIN write.
        /// </summary>
        public override void OnFailure(string message = "Failure executing command")
        {
            base.OnFailure("Failure writing PIN: " + message);
        }

        /// <summary>
        /// The message passed in is replaced by a fixed text.
        /// </summary>
        public override void OnTimeOut(string message = "Timout executing command")
        {
            base.OnTimeOut("Timeout writing PIN");
        }
    }
}
