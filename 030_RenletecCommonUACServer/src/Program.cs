/*
 * Connects as a client to the named pipe given as the first argument, then loops reading
 * serialized request packages, running the requested registry or file operation, and writing one
 * response per request on the same pipe. An Exit request ends the loop without a reply.
 */
namespace Renletec.Common.UAC.Server
{
    using System;
    using System.Runtime.Serialization.Formatters;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.IO.Pipes;

    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            // A missing or empty pipe name gives exit code 1; every other outcome returns 0.
            if (args.Length == 0)
            {
                return 1;
            }

            var pipename = args[0];

            if (string.IsNullOrEmpty(pipename))
            {
                return 1;
            }

            try
            {
                var serializer = new BinaryFormatter { AssemblyFormat = FormatterAssemblyStyle.Simple, Binder = new PackageBinder() };

                using (var pipe = new NamedPipeClientStream(".", pipename, PipeDirection.InOut))
                {
                    // Waits at most 500 ms for the server; a timeout throws and falls to the catch
                    // below.
                    pipe.Connect(500);

                    while (true)
                    {
                        var package = serializer.Deserialize(pipe) as DataPackage;

                        // An object that is not a DataPackage is skipped with no response sent.
                        if (package == null)
                        {
                            continue;
                        }

                        // exit when asked
                        if (package.Operation == UacOperations.Exit)
                        {
                            break;
                        }

                        // Stays null when the operation succeeds or nothing was run, so the
                        // response then carries no exception.
                        Exception exception = null;

                        switch (package.Operation)
                        {
                            case UacOperations.RegistryHKLMWrite:
                                exception = RegistryOperations.ExecuteHKLMWrite(package as RegistryPackage);
                                break;

                            case UacOperations.RegistryHKLMDeleteKey:
                                exception = RegistryOperations.ExecuteHKLMDeleteKey(package as RegistryPackage);
                                break;

                            case UacOperations.RegistryHKLMDeleteValue:
                                exception = RegistryOperations.ExecuteHKLMDeleteValue(package as RegistryPackage);
                                break;

                            case UacOperations.FileWrite:
                                exception = FileOperations.WriteFile(package as FilePackage);
                                break;

                            // Unknown operations still get a response, with a null exception.
                            case UacOperations.NotSet:
                            default:
                                // nothing to do
                                break;
                        }

                        // send response
                        serializer.Serialize(pipe, new ResponsePackage(package, exception));
                    }
                }
            }
            catch (Exception)
            {
            }

            // Reached after Exit or after any exception, such as the pipe closing mid-read.
            return 0;
        }
    }
}
