/*
 * Keeps the machine's licence files in step with the Genesis licensing backend through an injected
 * IGenesisClient. The entitlement path asks the backend for a fresh licence and then either saves
 * the returned XML or, on code 1404, deletes the local file; a static lock serializes the write
 * and the delete. The legacy ULF path runs each activate, update or return as a chain of steps
 * over one UlfTransaction object. That object carries the request and response streams, the
 * transaction and rx ids and the command, and disposes the streams when the operation ends. Seat
 * and activation management calls are passed straight through to the client.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading.Tasks;
using System.Xml;
using log4net;
using Unity.Licensing.Client.Services.Helpers;
using Unity.Licensing.EntitlementContext;
using Unity.Licensing.EntitlementResolver;
using Unity.Licensing.EntitlementResolver.ActivationLicenseFile.Xml.Schema;
using Unity.Licensing.EntitlementResolver.Xml;
using Unity.Licensing.Genesis;
using Unity.Licensing.Genesis.Models;
using Unity.Licensing.Infrastructure;
using Unity.Licensing.Infrastructure.FileSystem;
using Unity.Licensing.Platform;
using Unity.Licensing.Platform.FileSystem;
using ActivationRequest = Unity.Licensing.Genesis.Models.ActivationManagementRequest;
using ActivationResponse = Unity.Licensing.Genesis.Models.ActivationManagementResponse;
using XmlReader = Unity.Licensing.EntitlementResolver.Xml.XmlReader<
    Unity.Licensing.EntitlementResolver.ActivationLicenseFile.Xml.Schema.LegacyLicenseXml>;
using SystemInfo = Unity.Licensing.EntitlementContext.SystemInfo;

namespace Unity.Licensing.Client.Services.Licensing
{
    public class GenesisLicensingService : IGenesisLicensingService
    {
        private static readonly ILog k_Log = LogManager.GetLogger(typeof(GenesisLicensingService));
        /// <summary>
        /// Static, so every instance of the service shares it; it keeps a write and a delete of the
        /// entitlement file from interleaving.
        /// </summary>
        private static object s_EntitlementFileLock = new object();
        private readonly IGenesisClient m_GenesisClient;
        private readonly IFileSystem m_FileSystem;
        private readonly IContextProvider m_ContextProvider;
        private readonly SystemInfo.ISystemInfo m_SystemInfo;
        private readonly IRuntimeInfo m_RuntimeInfo;
        private readonly ILicensePublicKeyCertificateStore m_CertificateStore;

        /// <summary>
        /// runtimeInfo is optional; when it is null the platform-wide PlatformHelper.RuntimeInfo is
        /// used, and whichever is chosen drives the Windows permission step and the ULF helper
        /// calls.
        /// </summary>
        public GenesisLicensingService(IGenesisClient genesisClient, IFileSystem fileSystem, IContextProvider contextProvider, SystemInfo.ISystemInfo systemInfo, ILicensePublicKeyCertificateStore certificateStore, IRuntimeInfo runtimeInfo = null)
        {
            m_GenesisClient = genesisClient;
            m_FileSystem = fileSystem;
            m_ContextProvider = contextProvider;
            m_SystemInfo = systemInfo;
            m_CertificateStore = certificateStore;
            m_RuntimeInfo = runtimeInfo ?? PlatformHelper.RuntimeInfo;
        }

        public Task<ResultWithCode<ActivationResponse>> UpdateActivations(ActivationRequest request)
        {
            return m_GenesisClient.UpdateActivations(request);
        }

        /// <summary>
        /// Returns the backend's own result on success, an Ok result with code 1404 when the
        /// licence was revoked, the backend failure otherwise, and code 5000 with the exception
        /// message when anything throws, including XML parsing or file I/O inside the helpers.
        /// </summary>
        public async Task<ResultWithCode> UpdateEntitlementLicenseFile()
        {
            try
            {
                k_Log.Info("Attempting to contact genesis update license api");
                // The context provider's dump is sent as the request context; if Dump does not
                // return a Dictionary<string, string>, the as cast leaves Context null.
                var genesisResult = await m_GenesisClient.UpdateLicenses(new UpdateLicenseRequest()
                {
                    Context = m_ContextProvider.Dump() as Dictionary<string, string>
                });
                if (genesisResult.Success)
                {
                    return WriteEntitlementLicense(genesisResult);
                }
                else if (genesisResult.Code == 1404)
                {
                    // Code 1404 from the backend is treated as revocation, so the local
                    // entitlement file is removed rather than reported as an error.
                    return DeleteRevokedEntitlementLicense();
                }
                else
                {
                    // Reached only when neither branch above returned; the failure code and
                    // message are passed back unchanged.
                    k_Log.Warn($"Failed to update license file. [Code: {genesisResult.Code}] {genesisResult.Error}");
                    return Result.From(genesisResult);
                }
            }
            catch (Exception ex)
            {
                k_Log.Error(
                    $"Exception caught while trying to update license: {LicensingClientPaths.UnityEntitlementLicenseFilePath}.", ex);
                return ResultWithCode.Fail(5000, ex.Message);
            }
        }

        /// <summary>
        /// Both outcomes return success with code 1404, so a caller can tell a revocation from an
        /// update, and a missing file is not an error.
        /// </summary>
        private ResultWithCode DeleteRevokedEntitlementLicense()
        {
            k_Log.Info("Trying to delete revoked entitlement license file...");
            lock (s_EntitlementFileLock)
            {
                if (m_FileSystem.FileExists(LicensingClientPaths.UnityEntitlementLicenseFilePath))
                {
                    m_FileSystem.DeleteFile(LicensingClientPaths.UnityEntitlementLicenseFilePath);
                    k_Log.Info($"License deleted successfully: {LicensingClientPaths.UnityEntitlementLicenseFilePath}");
                    return ResultWithCode.Ok(1404, "Successfully deleted file");
                }
                else
                {
                    k_Log.Info($"License doesn't exist, ignore and continue.");
                    return ResultWithCode.Ok(1404, "No file to delete");
                }
            }
        }

        private ResultWithCode WriteEntitlementLicense(ResultWithCode<Stream> genesisResult)
        {
            k_Log.Info("Trying to write updated entitlement license file...");
            // The response is parsed before the lock is taken, so malformed XML throws here and
            // leaves the existing file as it was; the exception is caught in
            // UpdateEntitlementLicenseFile. The response stream is disposed either way.
            var doc = new XmlDocument();
            using var responseStream = genesisResult.Value;
            doc.Load(responseStream);

            lock (s_EntitlementFileLock)
            {
                // EnsureDirectory is given the file path, and the save runs under the same lock as
                // the delete.
                m_FileSystem.EnsureDirectory(LicensingClientPaths.UnityEntitlementLicenseFilePath);
                doc.Save(LicensingClientPaths.UnityEntitlementLicenseFilePath);
            }

            k_Log.Info("Successfully updated license file.");
            return Result.From(genesisResult);
        }

        public Task<ResultWithCode<GetSeatsResponse>> GetSeats(GetSeatsRequest request)
        {
            return m_GenesisClient.GetSeats(request);
        }

        /// <summary>
        /// Builds the licence request XML from system info, context and runtime info, and returns
        /// it in a MemoryStream that the caller owns. A null or empty version falls back to
        /// 2017.2.0, the same as the parameter default, and any exception becomes a failed result
        /// with a null value.
        /// </summary>
        public Result<Stream> GenerateAlf(string unityVersion = "2017.2.0")
        {
            try
            {
                if (string.IsNullOrEmpty(unityVersion))
                {
                    k_Log.Info("Generate alf with default UnityVersion: 2017.2.0");
                    unityVersion = "2017.2.0";
                }

                var licenseRequest = UlfLicensingUtilities.GenerateUlfLicenseRequest(m_SystemInfo, m_ContextProvider, unityVersion, m_RuntimeInfo);
                var xml = licenseRequest.ToXmlDocument();

                var requestStream = new MemoryStream();
                xml.Save(requestStream);

                // Rewinding after the save lets the consumer read the XML from the start; without
                // it the stream would sit at its end.
                requestStream.Seek(0, SeekOrigin.Begin);
                return Result.Ok<Stream>(requestStream);
            }
            catch (Exception e)
            {
                var message = $"An Error occured while generating the ULF request: {e.Message}";
                k_Log.Error(message, e);
                return Result.Fail<Stream>(message, null);
            }
        }

        /// <summary>
        /// A null serial selects a Personal licence in StartUlfActivation and any other value a Pro
        /// licence. The await using disposes the transaction's streams when the method exits,
        /// whether the chain succeeded or not.
        /// </summary>
        public async Task<ResultWithCode> ActivateUlfLicense(string serial = null, string unityVersion = "2017.2.0")
        {
            await using var transaction = new UlfTransaction(LicenseCommand.Activate, serial);

            // Order matters: the generated request is sent first, then the activation transaction
            // is begun, which replaces RxId with the one it returns. Only then is the licence
            // fetched with that RxId and written to disk.
            var result = await SetActivationRequestStream(transaction, unityVersion)
                                .OnSuccess(SendLicenseData)
                                .OnSuccess(StartUlfActivation)
                                .OnSuccess(GetUlfLicense)
                                .OnSuccess(WriteLicenseFile);

            return GetTransactionResult(result);
        }

        /// <summary>
        /// Unlike activation, the request is rebuilt from the licence already on disk and no
        /// transaction is begun, so GetUlfLicense uses the RxId returned by SendLicenseData.
        /// </summary>
        public async Task<ResultWithCode> UpdateUlfLicense()
        {
            await using var transaction = new UlfTransaction(LicenseCommand.Update);
            var result = await SetUlfRequestFromFile(transaction)
                                .OnSuccess(SendLicenseData)
                                .OnSuccess(GetUlfLicense)
                                .OnSuccess(WriteLicenseFile);

            return GetTransactionResult(result);
        }

        /// <summary>
        /// Same steps as an update, but the local licence file is deleted once the backend has
        /// answered, so a failed return leaves the file in place.
        /// </summary>
        public async Task<ResultWithCode> ReturnUlfLicense()
        {
            await using var transaction = new UlfTransaction(LicenseCommand.Return);
            var result = await SetUlfRequestFromFile(transaction)
                                .OnSuccess(SendLicenseData)
                                .OnSuccess(GetUlfLicense)
                                .OnSuccess(DeleteLicenseFile);

            return GetTransactionResult(result);
        }


        /// <summary>
        /// Needs an RxId set by an earlier step; without one it fails with code 502 before any call
        /// is made. On success the response stream is stored on the transaction, which then
        /// disposes it.
        /// </summary>
        private async Task<ResultWithCode<UlfTransaction>> GetUlfLicense(UlfTransaction transaction)
        {
            transaction.Debug($"Getting ULF license request for {transaction.Command:G} operation");

            if (string.IsNullOrEmpty(transaction.RxId))
            {
                return Result.Fail<UlfTransaction>(
                    502,
                    $"rxId not found in {nameof(UlfTransaction)} ({transaction.Command:G})",
                    transaction);
            }

            var getLicenseResponse = await m_GenesisClient.GetLegacyLicense(transaction.LicenseRequestStream, transaction.Command, transaction.TxId, transaction.RxId);
            if (!getLicenseResponse.Success)
            {
                return Result.Fail(getLicenseResponse.Code, getLicenseResponse.Error, transaction);
            }

            transaction.LicenseResponseStream = getLicenseResponse.Value;
            return Result.Ok(transaction, 200);
        }

        /// <summary>
        /// The request stream is copied before it is handed to the client, and the copy replaces it
        /// on the transaction, so GetUlfLicense gets a separate stream holding the same request
        /// data. Both are rewound after the copy, so each call sends the whole request.
        /// </summary>
        private async Task<ResultWithCode<UlfTransaction>> SendLicenseData(UlfTransaction transaction)
        {
            transaction.Debug($"Sending ULF license request for {transaction.Command:G} operation");

            var ulfStreamForSecondRequest = new MemoryStream();
            await transaction.LicenseRequestStream.CopyToAsync(ulfStreamForSecondRequest);
            transaction.LicenseRequestStream.Position = 0;
            ulfStreamForSecondRequest.Position = 0;

            var sendLicenseDataResult = await m_GenesisClient.SendLicenseData(transaction.LicenseRequestStream, transaction.Command, transaction.TxId);
            if (!sendLicenseDataResult.Success)
            {
                return Result.Fail(sendLicenseDataResult.Code, sendLicenseDataResult.Error, transaction);
            }

            // A missing response or Rx leaves RxId null, which GetUlfLicense later rejects with
            // code 502.
            transaction.RxId = sendLicenseDataResult.Value?.Rx;
            transaction.LicenseRequestStream = ulfStreamForSecondRequest;

            return Result.Ok(transaction, sendLicenseDataResult.Code);
        }

        private async Task<ResultWithCode<UlfTransaction>> StartUlfActivation(UlfTransaction transaction)
        {
            // Only null means Personal; an empty string is not null and is sent as a Pro serial.
            var forPersonalLicense = transaction.SerialNumber == null;
            transaction.Debug($"Sending ULF activation transaction request for " + (forPersonalLicense ? "Personal" : "Pro") + " license");

            var licenseTransactionRequest = forPersonalLicense
                ? LegacyLicenseTransactionRequest.ForPersonalLicense()
                : LegacyLicenseTransactionRequest.ForProLicense(transaction.SerialNumber);
            
            var activationRequestResult = await m_GenesisClient.BeginLegacyLicenseTransaction(licenseTransactionRequest, transaction.TxId);
            if (!activationRequestResult.Success)
            {
                return Result.Fail(activationRequestResult.Code, activationRequestResult.Error, transaction);
            }

            // This RxId overwrites the one from SendLicenseData; if the response has no
            // transaction it becomes null and the later fetch fails with 502.
            transaction.RxId = activationRequestResult.Value?.Transaction?.Rx;
            return Result.Ok(transaction, 200);
        }

        /// <summary>
        /// Synchronous work wrapped in completed tasks so it can head the async chain. A generation
        /// failure is logged against the transaction id and mapped to code 1500.
        /// </summary>
        private Task<ResultWithCode<UlfTransaction>> SetActivationRequestStream(UlfTransaction transaction, string unityVersion)
        {
            transaction.Debug($"Generating ULF for {transaction.Command:G} request");

            var alfStreamResult = GenerateAlf(unityVersion);
            if (!alfStreamResult.Success)
            {
                transaction.Error(alfStreamResult.Error);
                return Task.FromResult(Result.Fail<UlfTransaction>(
                                           1500,
                                           alfStreamResult.Error,
                                           transaction));
            }

            transaction.LicenseRequestStream = alfStreamResult.Value;
            return Task.FromResult(Result.Ok(transaction, 200));
        }

        /// <summary>
        /// Turns the licence file already on disk into a new request. The file must exist (else
        /// 1404) and must read through the validator built from the legacy public certificate and
        /// pass ValidateLicenseData (else 1400). It is then restamped with this machine's system
        /// info and saved to a rewound MemoryStream.
        /// </summary>
        private async Task<ResultWithCode<UlfTransaction>> SetUlfRequestFromFile(UlfTransaction transaction)
        {
            var ulfPath = transaction.LicenseFilePath;
            if (!File.Exists(ulfPath))
            {
                return Result.Fail<UlfTransaction>(
                    1404,
                    $"Ulf license file not found ({ulfPath})",
                    transaction);
            }

            transaction.Debug($"Using license file ({ulfPath}) for ULF {transaction.Command:G} request");
            LegacyLicenseXml license;
            try
            {
                // PreserveWhitespace is set so the document's whitespace is kept when it is loaded
                // and later saved.
                var xmlReader = new XmlReader(new UlfLicenseXmlSchemaValidator(m_CertificateStore.LegacyUnityLicensePublicCertificate), "root")
                {
                    PreserveWhitespace = true
                };
                await using var licenseStream = File.OpenRead(ulfPath);
                license = xmlReader.Read(licenseStream, true, false);
            }
            catch (Exception e)
            {
                transaction.Error($"An error occured while reading license {ulfPath}: {e.Message}", e);
                return Result.Fail<UlfTransaction>(
                    1400,
                    $"Unable to use invalid license file ({ulfPath}): {e.Message}",
                    transaction);
            }

            var validateResult = UlfLicensingUtilities.ValidateLicenseData(license, m_ContextProvider, m_RuntimeInfo);
            if (!validateResult.Success)
            {
                return Result.Fail<UlfTransaction>(
                    1400,
                    $"Unable to use invalid license file ({transaction.LicenseFilePath}): {validateResult.Error}",
                    transaction);
            }

            // A missing EnvironmentUser context entry becomes an empty user name rather than a
            // failure.
            if (!m_ContextProvider.TryGetValue(MachineContextProvider.EnvironmentUser, out var user))
            {
                user = string.Empty;
            }

            // The version comes from the file's ClientProvidedVersion and falls back to 2017.2.0
            // when that is absent, matching the GenerateAlf default.
            license.SetSystemInfo(m_SystemInfo, user, license.License.ClientProvidedVersion?.Value ?? "2017.2.0");
            var requestStream = new MemoryStream();

            await license.Save(requestStream);
            requestStream.Position = 0;
            transaction.LicenseRequestStream = requestStream;
            return Result.Ok(transaction, 200);
        }

        /// <summary>
        /// Runs only after the backend accepted the return, so a delete failure is reported as 1500
        /// with a message saying the licence was still returned. File.Delete does not throw for a
        /// missing file in an existing directory.
        /// </summary>
        private static Task<ResultWithCode<UlfTransaction>> DeleteLicenseFile(UlfTransaction transaction)
        {
            var ulfPath = transaction.LicenseFilePath;
            transaction.Debug($"Deleting license file {ulfPath}");

            try
            {
                File.Delete(ulfPath);
            }
            catch (Exception e)
            {
                transaction.Error($"An error occured while deleting license {ulfPath}: {e.Message}", e);
                return Task.FromResult(Result.Fail<UlfTransaction>(
                                           1500,
                                           $"License was returned but could not be deleted ({e.Message})",
                                           transaction));
            }

            return Task.FromResult(Result.Ok(transaction, 200));
        }

        /// <summary>
        /// The response must parse and validate before File.Create runs, so an invalid response
        /// leaves any existing licence untouched. Validation failures return 1400 and any other
        /// exception returns 1500.
        /// </summary>
        private async Task<ResultWithCode<UlfTransaction>> WriteLicenseFile(UlfTransaction transaction)
        {
            var licenseFileName = UnityPaths.UlfLicensePath;
            transaction.Debug($"Saving ULF license file from {transaction.Command:G} response");
            try
            {
                if (!Directory.Exists(UnityPaths.UnityCommonDirectory))
                {
                    Directory.CreateDirectory(UnityPaths.UnityCommonDirectory);
                }

                var xmlReader = new XmlReader(new UlfLicenseXmlSchemaValidator(m_CertificateStore.LegacyUnityLicensePublicCertificate), "root")
                {
                    PreserveWhitespace = true
                };
                LegacyLicenseXml license;
                try
                {
                    license = xmlReader.Read(transaction.LicenseResponseStream, true, false);
                }
                catch (Exception e)
                {
                    transaction.Error($"An error occured while validating ULF license from {transaction.Command:G} response: {e.Message}", e);
                    return Result.Fail(
                        1400,
                        $"Cannot save ULF license file: Validation failed. {e.Message}",
                        transaction);
                }

                transaction.Debug("Inserting timestamps in ULF license file");
                // Timestamps are inserted before ValidateLicenseData runs, so validation sees the
                // licence as it will be saved.
                UlfLicensingUtilities.InsertTimestamps(license, m_ContextProvider, m_RuntimeInfo);
                var validateResult = UlfLicensingUtilities.ValidateLicenseData(license, m_ContextProvider, m_RuntimeInfo);
                if (!validateResult.Success)
                {
                    return Result.Fail(
                        1400,
                        $"Cannot save ULF license file: Validation failed. {validateResult.Error}",
                        transaction);
                }

                // File.Create truncates an existing licence, which is why it happens only after
                // both checks pass.
                await using var licenseStream = File.Create(licenseFileName);
                await license.Save(licenseStream);
            }
            catch (Exception e)
            {
                transaction.Error($"An unexpected error occured while saving ULF license from {transaction.Command:G} response: {e.Message}", e);
                return Result.Fail(
                    1500,
                    $"Cannot save ULF license file: Unexpected error. {e.Message}",
                    transaction);
            }

            // On Windows the saved file's permissions are adjusted after the file stream has been
            // closed at the end of the try block.
            if (m_RuntimeInfo.IsWindows)
            {
                PlatformHelper.EnsureNonAdminUserPermission(licenseFileName);
            }

            return Result.Ok(transaction, 200);
        }

        /// <summary>
        /// Failed results keep the transaction as their value, so the error log can include its
        /// TxId and command. On success the command picks the verb: Return gives "ULF license
        /// returned successfully" with code 200. A command outside the three throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static ResultWithCode GetTransactionResult(ResultWithCode<UlfTransaction> result)
        {
            if (!result.Success)
            {
                k_Log.Error($"[{result.Value?.TxId}] An error occured while performing the ULF {result.Value?.Command:G} operation: {result.Error}");
                return Result.From(result);
            }

            var action = result.Value.Command switch
            {
                LicenseCommand.Activate => "activated",
                LicenseCommand.Update => "updated",
                LicenseCommand.Return => "returned",
                _ => throw new ArgumentOutOfRangeException(nameof(result))
            };

            var message = $"ULF license {action} successfully";
            result.Value.Info(message);
            return ResultWithCode.Ok(200, message);
        }

        /// <summary>
        /// Holds the state of one ULF operation as it moves through the steps. That state is the
        /// command, the optional serial and a file path defaulting to UnityPaths.UlfLicensePath,
        /// plus a new 32-hex-digit TxId that tags every log line, the RxId set from backend
        /// responses and the two streams. DisposeAsync disposes whichever streams are set at the
        /// end, so streams assigned here belong to the transaction.
        /// </summary>
        [SuppressMessage("ReSharper", "MemberCanBePrivate.Local")]
        private class UlfTransaction : IAsyncDisposable
        {
            public UlfTransaction(LicenseCommand command, string serialNumber = null, string licenseFilePath = null)
            {
                Command = command;
                SerialNumber = serialNumber;
                LicenseFilePath = licenseFilePath ?? UnityPaths.UlfLicensePath;
                TxId = Guid.NewGuid().ToString("N");
                Info($"Starting Ulf transaction for {command:G} operation");
            }

            public string TxId { get; }
            public string RxId { get; set; }
            public LicenseCommand Command { get; }
            public string SerialNumber { get; }
            public string LicenseFilePath { get; }
            public Stream LicenseRequestStream { get; set; }
            public Stream LicenseResponseStream { get; set; }

            public void Debug(string message)
            {
                // Messages are written only when debug logging is enabled for this logger.
                if (k_Log.IsDebugEnabled)
                {
                    k_Log.Info($"[{TxId}] {message}");
                }
            }

            public void Info(string message)
            {
                k_Log.Info($"[{TxId}] {message}");
            }

            public void Error(string message, Exception exception = null)
            {
                k_Log.Error($"[{TxId}] {message}", exception);
            }

            public async ValueTask DisposeAsync()
            {
                if (LicenseRequestStream != null)
                {
                    await LicenseRequestStream.DisposeAsync();
                }

                if (LicenseResponseStream != null)
                {
                    await LicenseResponseStream.DisposeAsync();
                }
            }
        }
    }
}
