/*
 * Tests the UDUninstaller program by reflection, and points its registry and Windows-directory
 * work at a fresh temporary folder. The static constructor sets Mono's registry path and the
 * windir variable before any test runs. Each test then seeds keys or files, calls Main or one
 * private method through Run, and checks both the printed text and what is left behind. Printed
 * swaps Console.Out so the output can be compared exactly. All tests share one folder and one
 * registry for the whole process.
 */
using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using Xunit;

namespace UDUninstall.Tests
{
    // Runs the program under Mono: its file-backed registry and MONO_IOMAP=all stand in for Windows.
    public class UDUninstallerTests
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no dashes, so each test process gets its own
        /// folder.
        /// </summary>
        static readonly string Root = Path.Combine(Path.GetTempPath(), "UDUninstall-" + Guid.NewGuid().ToString("N"));
        static readonly string Windir = Path.Combine(Root, "win");
        /// <summary>
        /// With throwOnError set to true, a missing assembly or type makes the static initializer
        /// throw, so every test fails instead of receiving a null type.
        /// </summary>
        static readonly Type Program = Type.GetType("UDUninstall.UDUninstaller, UDUninstall", true);

        const string Key3 = @"SYSTEM\CurrentControlSet\Enum\USB\Vid_0cd5&Pid_0003";

        static UDUninstallerTests()
        {
            // Mono reads MONO_REGISTRY_PATH once a process, so it is set before any registry use.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Root, "registry"));
            Environment.SetEnvironmentVariable("windir", Windir);
        }

        static string Printed(Action run)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            // The finally block restores the real console even when the call throws, so later
            // output is not lost in a discarded writer.
            try { run(); }
            finally { Console.SetOut(console); }
            return output.ToString();
        }

        static string Run(string method)
        {
            // Passing true allows a non-public parameterless constructor.
            object uninstaller = Activator.CreateInstance(Program, true);
            // Only non-public instance methods are looked up, and Invoke passes no arguments, so
            // the named method must take none.
            MethodInfo info = Program.GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic);
            return Printed(() => info.Invoke(uninstaller, null));
        }

        [Fact]
        public void MainRefusesThisOSAndChangesNothing()
        {
            Registry.LocalMachine.CreateSubKey(Key3 + @"\Device").Close();

            // The entry point receives a single argument, an empty string array.
            string printed = Printed(() => Program.Assembly.EntryPoint.Invoke(null, new object[] { new string[0] }));

            Assert.Equal("OS version: Unixunsupported" + Environment.NewLine, printed);
            // The seeded key is still there, which shows the refusal happens before any deletion.
            Assert.NotNull(Registry.LocalMachine.OpenSubKey(Key3 + @"\Device"));
        }

        [Fact]
        public void DeleteKeysRemovesTheFiveTreesOnly()
        {
            string[] trees =
            {
                Key3,
                @"SYSTEM\CurrentControlSet\Enum\USB\Vid_0cd5&Pid_0009",
                @"SYSTEM\CurrentControlSet\Control\DeviceClasses\{486602d3-1c1f-4f02-bc84-d7421a30d1b6}",
                @"SYSTEM\CurrentControlSet\Control\Class\{486602D3-1C1F-4F02-BC84-D7421A30D1B6}",
                @"system\CurrentControlSet\Services\LJ_Usb",
            };
            string sibling = @"SYSTEM\CurrentControlSet\Enum\USB\Vid_0cd5&Pid_0004";
            foreach (string tree in trees)
                Registry.LocalMachine.CreateSubKey(tree + @"\Sub").Close();
            Registry.LocalMachine.CreateSubKey(sibling).Close();

            Assert.Equal("", Run("deleteKeys"));
            foreach (string tree in trees)
                Assert.Null(Registry.LocalMachine.OpenSubKey(tree));
            Assert.NotNull(Registry.LocalMachine.OpenSubKey(sibling));
            // A second run, with the trees already gone, must still print nothing.
            Assert.Equal("", Run("deleteKeys"));
        }

        [Fact]
        public void RemoveOEMINFfilesDeletesTheDriverFiles()
        {
            string inf = Path.Combine(Windir, "inf");
            string drivers = Path.Combine(Windir, "SYSTEM32", "DRIVERS");
            Directory.CreateDirectory(inf);
            Directory.CreateDirectory(drivers);
            File.WriteAllText(Path.Combine(drivers, "LabJackusb.sys"), "");
            File.WriteAllText(Path.Combine(inf, "OEM0.inf"), "[Version]\nProvider=LabJack\n");
            File.WriteAllText(Path.Combine(inf, "OEM0.pnf"), "");
            // The lowercase labjack file is expected to survive, so the provider match is
            // case-sensitive.
            File.WriteAllText(Path.Combine(inf, "OEM1.inf"), "Provider=labjack\n");
            // OEM2 is missing, then OEM4 to OEM22 make the 20th missing name.
            File.WriteAllText(Path.Combine(inf, "OEM3.inf"), "LabJack");
            File.WriteAllText(Path.Combine(inf, "OEM23.inf"), "LabJack");

            Assert.Equal("", Run("removeOEMINFfiles"));
            Assert.False(File.Exists(Path.Combine(drivers, "LabJackusb.sys")));
            Assert.False(File.Exists(Path.Combine(inf, "OEM0.inf")));
            // The .pnf file that sits beside a matching .inf is deleted along with it.
            Assert.False(File.Exists(Path.Combine(inf, "OEM0.pnf")));
            Assert.True(File.Exists(Path.Combine(inf, "OEM1.inf")));
            Assert.False(File.Exists(Path.Combine(inf, "OEM3.inf")));
            Assert.True(File.Exists(Path.Combine(inf, "OEM23.inf")));
        }
    }
}
