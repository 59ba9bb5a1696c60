/*
 * One self-test result inside a self-test failure record: which test ran (TestId), its status
 * codes and pass/fail counts, and four raw data words. GetTestName turns the test id into a label
 * with the id in brackets. Reserved tests also show the ReservedTestNumber that SelfTestFailure
 * assigns.
 */
using System;

namespace Domain
{
    public class SelfTestDataElement : DomainBase
    {
        public SelfTestDataElement(DomainDataRecord container)
        {
            Container = container;
        }

        /// <summary>
        /// These twelve ids, 0x00 to 0x0B, are the only values GetTestName names; any other id
        /// keeps the generic label.
        /// </summary>
        public const byte IdReserved = 0x00;
        public const byte IdBattery = 0x01;
        public const byte IdCo2 = 0x02;
        public const byte IdDefib = 0x03;
        public const byte IdEcg = 0x04;
        public const byte IdIbp = 0x05;
        public const byte IdKeypad = 0x06;
        public const byte IdNibp = 0x07;
        public const byte IdPacer = 0x08;
        public const byte IdPrinter = 0x09;
        public const byte IdSpo2 = 0x0A;
        public const byte IdTemperature = 0x0B;

        [RequiredMember]
        public byte TestId { get; set; }

        [RequiredMember]
        public byte TestStatus { get; set; }

        [RequiredMember]
        public UInt16 DeviceStatusCode { get; set; }

        [RequiredMember]
        public UInt32 XidCode { get; set; }

        [RequiredMember]
        public UInt32 TestSet { get; set; }

        [RequiredMember]
        public UInt32 TestsPassed { get; set; }

        [RequiredMember]
        public UInt32 TestsFailed { get; set; }

        [RequiredMember]
        public UInt32 TestData1 { get; set; }

        [RequiredMember]
        public UInt32 TestData2 { get; set; }

        [RequiredMember]
        public UInt32 TestData3 { get; set; }

        [RequiredMember]
        public UInt32 TestData4 { get; set; }

        /// <summary>
        /// Not a RequiredMember; it is 0 unless SelfTestFailure.AddSelfTest numbers this entry as a
        /// reserved test.
        /// </summary>
        public UInt16 ReservedTestNumber { get; set; }

        static public String GetTestName(SelfTestDataElement selfTest)
        {
            // Starting value kept for any id outside the table, e.g. 12.
            String testName = String.Format("Unkown Test ID ({0}", selfTest.TestId);
            switch (selfTest.TestId)
            {
                case SelfTestDataElement.IdReserved:
                    // Several reserved tests share id 0, so the number tells them apart, e.g.
                    // "Reserved 2 (ID 0)".
                    testName = String.Format("Reserved {0} (ID {1})", selfTest.ReservedTestNumber, selfTest.TestId);
                    break;
                case SelfTestDataElement.IdBattery:
                    // Each named id gives its label plus the id, e.g. "Battery (ID 1)".
                    testName = String.Format("Battery (ID {0})", selfTest.TestId);
                    break;
                case SelfTestDataElement.IdCo2:
                    testName = String.Format("CO2 (ID {0})", selfTest.TestId);
                    break;
                case SelfTestDataElement.IdDefib:
                    testName = String.Format("Defib (ID {0})", selfTest.TestId);
                    break;
                case SelfTestDataElement.IdEcg:
                    testName = String.Format("ECG (ID {0})", selfTest.TestId);
                    break;
                case SelfTestDataElement.IdIbp:
                    testName = String.Format("IBP (ID {0})", selfTest.TestId);
                    break;
                case SelfTestDataElement.IdKeypad:
                    testName = String.Format("Keypad (ID {0})", selfTest.TestId);
                    break;
                case SelfTestDataElement.IdNibp:
                    testName = String.Format("NIBP (ID {0})", selfTest.TestId);
                    break;
                case SelfTestDataElement.IdPacer:
                    testName = String.Format("Pacer (ID {0})", selfTest.TestId);
                    break;
                case SelfTestDataElement.IdPrinter:
                    testName = String.Format("Printer (ID {0})", selfTest.TestId);
                    break;
                case SelfTestDataElement.IdSpo2:
                    testName = String.Format("SpO2 (ID {0})", selfTest.TestId);
                    break;
                case SelfTestDataElement.IdTemperature:
                    testName = String.Format("Temperature (ID {0})", selfTest.TestId);
                    break;
                default:
                    break;
            }
            return testName;
        }
    }
}
