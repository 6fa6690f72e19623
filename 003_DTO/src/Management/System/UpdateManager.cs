/*
 * Downloads an update archive from an FTP server and reports progress through async streams.
 * UpdateAPI1 yields a first message and then replays the list built by PerformDownloadAsync. That
 * list comes from connecting through ConnectWithRetry, checking and inspecting the remote file,
 * preparing the local folder, and then PerformDownloadWithRetry, which calls
 * PerformSingleDownloadAttempt to poll the growing local file for percentages. UpdateDownload
 * fetches the archive with DownloadFileWithProgress, extracts it and saves an IIS configuration
 * beside the extracted files, yielding a status after each stage. UpdateAPI hands the work to
 * UpdateBE and relays its callbacks through a one-slot channel, keeping the latest status in
 * instance fields.
 */
using APIUpdateAPP;
using Business.IIS;
using Data.VO.IIS;
using FluentFTP;
using FluentFTP.Client.BaseClient;
using FluentFTP.Exceptions;
using System.Collections.Concurrent;
using System.Net;
using System.Threading.Channels;
using static DTO.Management.System.UpdateDownloadDTO;
using Path = System.IO.Path;

namespace DTO.Management.System;

public class UpdateManager : ManagerBase
{
    private readonly string _ftpHost = "203.0.113.10";

    private string remoteFilePath = "/APIUpdate/APIUpdate.zip";

    private const string _username = "<ftp-username>";
    private const string _password = "<ftp-password>";
    /// <summary>
    /// Remote archive path shared by UpdateAPI1 and UpdateDownload.
    /// </summary>
    private const string _ftpRemoteFilePath = "/APIUpdate/APIUpdate.zip";
    /// <summary>
    /// Working folder for UpdateDownload, which holds both the downloaded archive and its extracted
    /// copy.
    /// </summary>
    private const string _downloadedTempDirectory = @"C:\temp\DownloadedERPSoftwares";

    /// <summary>
    /// Mirrors the latest status and progress reported by the UpdateBE callback in UpdateAPI; the
    /// same instance is reused by every run on this manager.
    /// </summary>
    private UpdateDownloadVO UpdateDownloadVO = new UpdateDownloadVO();
    /// <summary>
    /// Guards UpdateAPI against a second run on the same instance; set before streaming starts and
    /// cleared only after the update task has been awaited.
    /// </summary>
    private bool IsUpdateRunning = false;
    /// <summary>
    /// Holds the numeric value of the last status enum reported in UpdateAPI.
    /// </summary>
    private int UpdateStepIndex = 0;


    /// <summary>
    /// Connects synchronously with the fixed host and login and downloads only when the remote file
    /// exists. Returns true on success, but throws after disconnecting when the file is missing.
    /// The callback receives FluentFTP's transfer percentage.
    /// </summary>
    public async Task<bool> DownloadFileWithProgress(string localFilePath, string remotePath, Action<double> onDownloadProgressUpdate)
    {
        using var client = new FtpClient(_ftpHost, _username, _password);

        client.Connect();

        if (client.FileExists(remotePath))
        {
            // Overwrite replaces any existing local file; FtpVerify.Retry has FluentFTP verify the
            // transfer and download again on a mismatch.
            client.DownloadFile(localFilePath, remotePath, FtpLocalExists.Overwrite, FtpVerify.Retry, ftpProgress =>
            {
                onDownloadProgressUpdate(ftpProgress.Progress);
            });

            client.Disconnect();
            return true;
        }

        client.Disconnect();
        throw new Exception("The specified file does not exist on the FTP server.");
    }

    public async IAsyncEnumerable<FtbProgressUpdate> UpdateAPI1(
        [global::System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken ct = default)
    {
        // Start with initial progress update
        var initialUpdate = new FtbProgressUpdate
        {
            Percentage = 0,
            Message = "Update started",
            Timestamp = DateTime.UtcNow,
            IsComplete = false
        };
        // Delivered before any network work, so a consumer gets feedback at once.
        yield return initialUpdate;

        // Get all progress updates
        var updates = await PerformDownloadAsync(_ftpRemoteFilePath, "C:\\APIUpdate\\APIUpdate.zip", ct);

        // Yield each update in sequence
        foreach (var update in updates)
        {
            yield return update;
            // Checked after each yield, so the update just yielded is still delivered before the
            // loop stops.
            if (ct.IsCancellationRequested)
                break;
        }
    }

    /// <summary>
    /// Returns the ordered progress list and does not throw for failures. Connection failure, a
    /// missing file, cancellation and other exceptions each end the list with a percentage-0 update
    /// marked complete. Percentages 2 to 30 are fixed milestones before the download takes over.
    /// </summary>
    private async Task<List<FtbProgressUpdate>> PerformDownloadAsync(string remoteFilePath, string localFilePath, CancellationToken ct)
    {
        var updates = new List<FtbProgressUpdate>();
        FtpClient client = null;

        try
        {
            // Show initial system information
            updates.Add(CreateUpdate(2, $"Current Date and Time (UTC - YYYY-MM-DD HH:MM:SS formatted): {DateTime.UtcNow:yyyy-MM-dd HH:mm:ss}"));
            updates.Add(CreateUpdate(5, $"Current User's Login: demo.user"));
            updates.Add(CreateUpdate(8, $"Connecting to FTP server: {_ftpHost}..."));

            // Create and configure FTP client with retry settings
            client = CreateConfiguredFtpClient();

            // Connect with retry mechanism
            var connectResult = await ConnectWithRetry(client, updates, ct);
            if (!connectResult)
            {
                updates.Add(CreateUpdate(0, "Failed to connect to FTP server after multiple attempts", true));
                return updates;
            }

            updates.Add(CreateUpdate(12, "Connected successfully to FTP server"));

            // Check if file exists
            updates.Add(CreateUpdate(15, $"Checking for API update file: {remoteFilePath}"));
            // Task.Run keeps the blocking FluentFTP call off the caller's thread; the token only
            // stops the call from starting if cancellation was already requested.
            var fileExists = await Task.Run(() => client.FileExists(remoteFilePath), ct);

            if (!fileExists)
            {
                updates.Add(CreateUpdate(0, $"API update file not found: {remoteFilePath}", true));
                return updates;
            }

            updates.Add(CreateUpdate(18, "API update file found, getting file information..."));

            // Get file info
            var fileInfo = await Task.Run(() => client.GetObjectInfo(remoteFilePath), ct);
            // fileInfo.Size is later passed on as the expected size that download percentages are
            // measured against.
            updates.Add(CreateUpdate(22, $"API update file: {fileInfo.Name} (Size: {FormatBytes(fileInfo.Size)}, Modified: {fileInfo.Modified:yyyy-MM-dd HH:mm:ss})"));

            // Ensure local directory exists
            updates.Add(CreateUpdate(25, "Preparing local directory for API update..."));
            var localDirectory = Path.GetDirectoryName(localFilePath);
            // GetDirectoryName gives null or empty for a bare file name or a root, and then no
            // folder is created. CreateDirectory does nothing when the folder already exists.
            if (!string.IsNullOrEmpty(localDirectory))
            {
                Directory.CreateDirectory(localDirectory);
                updates.Add(CreateUpdate(28, $"Local directory prepared: {localDirectory}"));
            }

            updates.Add(CreateUpdate(30, "Starting API update download..."));

            // Download with retry mechanism and progress tracking
            var downloadResult = await PerformDownloadWithRetry(
                client,
                remoteFilePath,
                localFilePath,
                fileInfo.Size,
                ct);

            updates.AddRange(downloadResult);
        }
        catch (OperationCanceledException)
        {
            updates.Add(CreateUpdate(0, $"API update cancelled by user at {DateTime.UtcNow:yyyy-MM-dd HH:mm:ss} UTC", true));
        }
        catch (Exception ex)
        {
            updates.Add(CreateUpdate(0, $"API update error at {DateTime.UtcNow:yyyy-MM-dd HH:mm:ss} UTC: {ex.Message}", true));
        }
        finally
        {
            // Disconnect errors are swallowed so they cannot replace the outcome already recorded
            // in the list.
            if (client?.IsConnected == true)
            {
                try
                {
                    client.Disconnect();
                }
                catch { }
            }
        }

        return updates;
    }

    /// <summary>
    /// Uses passive mode, and EncryptionMode.Auto tries TLS and continues in plain FTP if the
    /// server refuses. Timeouts are in milliseconds: 30 s to connect and 120 s to read on both
    /// channels.
    /// </summary>
    private FtpClient CreateConfiguredFtpClient()
    {
        var client = new FtpClient(_ftpHost)
        {
            Credentials = new NetworkCredential(_username, _password),
            Config =
            {
                EncryptionMode = FtpEncryptionMode.Auto,
                DataConnectionType = FtpDataConnectionType.PASV,
                ConnectTimeout = 30000,
                ReadTimeout = 120000,
                DataConnectionConnectTimeout = 30000,
                DataConnectionReadTimeout = 120000,
                RetryAttempts = 5,
                SocketKeepAlive = true,
                StaleDataCheck = true
            }
        };
        return client;
    }

    /// <summary>
    /// Makes up to three attempts. Trace: attempt 1 fails and logs at 9%, disconnects and waits 1
    /// s. Attempt 2 logs at 10% and waits 4 s before connecting. If it fails, another 1 s pause
    /// follows, and attempt 3 waits 6 s. A third failure logs at 0% and returns false.
    /// </summary>
    private async Task<bool> ConnectWithRetry(FtpClient client, List<FtbProgressUpdate> updates, CancellationToken ct)
    {
        int maxRetries = 3;
        for (int attempt = 1; attempt <= maxRetries; attempt++)
        {
            try
            {
                if (attempt > 1)
                {
                    // Percentage is 8 plus the attempt number, giving 10 and 11, so these messages
                    // sit between the connect (8) and connected (12) milestones.
                    updates.Add(CreateUpdate(8 + (attempt), $"Connection attempt {attempt}/{maxRetries}..."));
                    await Task.Delay(2000 * attempt, ct);
                }

                await Task.Run(() => client.Connect(), ct);
                return true;
            }
            catch (Exception ex) when (attempt < maxRetries)
            {
                updates.Add(CreateUpdate(8 + (attempt), $"Connection attempt {attempt} failed: {ex.Message}"));
                try { client.Disconnect(); } catch { }
                await Task.Delay(1000, ct);
            }
            catch (Exception ex) when (attempt == maxRetries)
            {
                updates.Add(CreateUpdate(0, $"Final connection attempt failed: {ex.Message}"));
                return false;
            }
        }
        return false;
    }

    /// <summary>
    /// Makes up to three attempts, but retries only exceptions whose message contains one of the
    /// listed substrings, matched case-sensitively. On attempts 1 and 2, any other exception
    /// propagates to PerformDownloadAsync, which turns it into an error update. Updates from a
    /// failed attempt are lost, because PerformSingleDownloadAttempt throws before returning its
    /// list.
    /// </summary>
    private async Task<List<FtbProgressUpdate>> PerformDownloadWithRetry(
        FtpClient client,
        string remoteFilePath,
        string localFilePath,
        long expectedFileSize,
        CancellationToken ct)
    {
        var updates = new List<FtbProgressUpdate>();
        int maxRetries = 3;
        int attempt = 1;

        while (attempt <= maxRetries)
        {
            try
            {
                if (attempt > 1)
                {
                    // Retry markers: attempt 2 logs at 35% (37 and 39 when reconnecting), and
                    // attempt 3 logs at 40% (42 and 44).
                    updates.Add(CreateUpdate(30 + (attempt - 1) * 5, $"Download attempt {attempt}/{maxRetries}..."));

                    // Reconnect if needed
                    if (!client.IsConnected)
                    {
                        updates.Add(CreateUpdate(30 + (attempt - 1) * 5 + 2, "Reconnecting to FTP server..."));
                        await Task.Run(() => client.Connect(), ct);
                        updates.Add(CreateUpdate(30 + (attempt - 1) * 5 + 4, "Reconnected successfully"));
                    }
                }

                var downloadResult = await PerformSingleDownloadAttempt(
                    client,
                    remoteFilePath,
                    localFilePath,
                    expectedFileSize,
                    attempt,
                    ct);

                updates.AddRange(downloadResult);
                return updates;
            }
            catch (Exception ex) when (attempt < maxRetries &&
                (ex.Message.Contains("Transfer aborted") ||
                 ex.Message.Contains("Link to file server lost") ||
                 ex.Message.Contains("connection") ||
                 ex.Message.Contains("timeout")))
            {
                // Logged at 40% after attempt 1 and at 50% after attempt 2.
                updates.Add(CreateUpdate(30 + attempt * 10, $"Download attempt {attempt} failed: {ex.Message}. Retrying..."));

                // Clean up incomplete download
                if (File.Exists(localFilePath))
                {
                    try { File.Delete(localFilePath); } catch { }
                }

                // Backoff is 3 s after attempt 1 and 6 s after attempt 2. The disconnect that
                // follows makes the next attempt reconnect through its IsConnected check.
                await Task.Delay(3000 * attempt, ct);

                try
                {
                    client.Disconnect();
                    await Task.Delay(1000, ct);
                }
                catch { }
            }
            catch (Exception ex) when (attempt == maxRetries)
            {
                updates.Add(CreateUpdate(0, $"Download failed after {maxRetries} attempts: {ex.Message}", true));
                return updates;
            }

            attempt++;
        }

        updates.Add(CreateUpdate(0, "Download failed after all retry attempts", true));
        return updates;
    }

    /// <summary>
    /// Runs the blocking DownloadFile on the thread pool with no verification and no progress
    /// callback. Progress instead comes from polling the local file size every 1.5 s: base +
    /// size*60/expected, capped at 90. For example, with base 30, 5 MB of 10 MB gives 30+30=60. On
    /// attempt 3 the base is 60, so half the file already reaches the cap.
    /// </summary>
    private async Task<List<FtbProgressUpdate>> PerformSingleDownloadAttempt(
        FtpClient client,
        string remoteFilePath,
        string localFilePath,
        long expectedFileSize,
        int attemptNumber,
        CancellationToken ct)
    {
        var updates = new List<FtbProgressUpdate>();
        var startTime = DateTime.UtcNow;
        int lastProgress = 30 + (attemptNumber - 1) * 15; // Adjust progress reporting for retries
        // Stays fixed as the origin for computed percentages while lastProgress rises.
        int baseProgress = lastProgress;

        // Start download
        var downloadTask = Task.Run(() => client.DownloadFile(
            localFilePath,
            remoteFilePath,
            FtpLocalExists.Overwrite,
            FtpVerify.None,
            null), ct);

        // Progress monitoring
        long lastSize = 0;
        // Counts consecutive polls with an unchanged size; any growth resets it. The eleventh
        // unchanged poll ends the attempt.
        int stagnantChecks = 0;

        while (!downloadTask.IsCompleted)
        {
            ct.ThrowIfCancellationRequested();

            if (File.Exists(localFilePath))
            {
                long currentSize = new FileInfo(localFilePath).Length;

                // Check for stagnant download
                if (currentSize == lastSize)
                {
                    stagnantChecks++;
                    if (stagnantChecks > 10) // 15 seconds of no progress
                    {
                        // Waits for the FTP call to return, ignoring its error, so no transfer is
                        // still writing when the exception leaves this method.
                        try { await downloadTask; } catch { }
                        throw new TimeoutException("Download appears to be stagnant");
                    }
                }
                else
                {
                    stagnantChecks = 0;
                    lastSize = currentSize;
                }

                // With an expected size of 0 the percentage cannot be derived, so lastProgress is
                // kept and nothing is reported.
                int currentProgress = expectedFileSize > 0
                    ? Math.Min(90, baseProgress + (int)((currentSize * 60) / expectedFileSize))
                    : lastProgress;

                // An update is added only when the percentage rises, so most polls add nothing.
                if (currentProgress > lastProgress)
                {
                    var elapsed = DateTime.UtcNow - startTime;
                    // Speed is the average bytes per second since the attempt started. Example: 4
                    // MB after 8 s is 0.5 MB/s, so 6 MB remaining gives an ETA of 12 s, shown as
                    // 00:12.
                    var speed = elapsed.TotalSeconds > 0 ? currentSize / elapsed.TotalSeconds : 0;
                    var eta = speed > 0 && expectedFileSize > currentSize
                        ? TimeSpan.FromSeconds((expectedFileSize - currentSize) / speed)
                        : TimeSpan.Zero;

                    updates.Add(CreateUpdate(
                        currentProgress,
                        $"Downloading API update... {FormatBytes(currentSize)}/{FormatBytes(expectedFileSize)} " +
                        $"({FormatBytes((long)speed)}/s) - ETA: {eta:mm\\:ss}"
                    ));

                    lastProgress = currentProgress;
                }
            }
            else
            {
                var elapsed = DateTime.UtcNow - startTime;
                // One-time marker, added when 5 s pass with no local file yet; raising
                // lastProgress keeps it from repeating.
                if (elapsed > TimeSpan.FromSeconds(5) && lastProgress == baseProgress)
                {
                    updates.Add(CreateUpdate(baseProgress + 5, "Download in progress..."));
                    lastProgress = baseProgress + 5;
                }

                // After two minutes without a local file the attempt fails. The message contains
                // "timeout", which PerformDownloadWithRetry accepts as retryable.
                if (elapsed > TimeSpan.FromMinutes(2))
                {
                    try { await downloadTask; } catch { }
                    throw new TimeoutException("Download timeout - no file created");
                }
            }

            await Task.Delay(1500, ct);
        }

        // Awaiting the completed task rethrows any exception from DownloadFile, which the retry
        // filters then judge.
        var result = await downloadTask;

        // Any status other than Success becomes an exception so the retry logic can judge it.
        if (result == FtpStatus.Success)
        {
            updates.Add(CreateUpdate(95, "API update download completed, verifying file integrity..."));

            if (File.Exists(localFilePath))
            {
                var finalInfo = new FileInfo(localFilePath);
                var fileSize = finalInfo.Length;

                // The check only requires a non-empty file; the size is not compared with
                // expectedFileSize.
                if (fileSize > 0)
                {
                    updates.Add(CreateUpdate(98, $"File integrity verified - Size: {FormatBytes(fileSize)}"));
                    updates.Add(CreateUpdate(100,
                        $"API update completed successfully! " +
                        $"File: {localFilePath} " +
                        $"(Size: {FormatBytes(fileSize)}) " +
                        $"Downloaded at: {DateTime.UtcNow:yyyy-MM-dd HH:mm:ss} UTC",
                        true));
                }
                else
                {
                    updates.Add(CreateUpdate(0, "Error: Downloaded file is empty", true));
                }
            }
            else
            {
                updates.Add(CreateUpdate(0, "Error: Downloaded API update file not found locally", true));
            }
        }
        else
        {
            throw new Exception($"Download failed with status: {result}");
        }

        return updates;
    }

    /// <summary>
    /// Stamps each update with the current UTC time; isComplete marks terminal updates, whether
    /// success or failure.
    /// </summary>
    private static FtbProgressUpdate CreateUpdate(int percentage, string message, bool isComplete = false)
    {
        return new FtbProgressUpdate
        {
            Percentage = percentage,
            Message = message,
            Timestamp = DateTime.UtcNow,
            IsComplete = isComplete
        };
    }

    /// <summary>
    /// Divides by 1024 until the value drops below 1024 or reaches TB, then prints up to two
    /// decimals. Example: 1536 gives "1.5 KB" and 5,242,880 gives "5 MB". Negative values stay in
    /// bytes.
    /// </summary>
    private static string FormatBytes(long bytes)
    {
        if (bytes == 0) return "0 B";
        string[] sizes = { "B", "KB", "MB", "GB", "TB" };
        int order = 0;
        double size = bytes;
        while (size >= 1024 && order < sizes.Length - 1)
        {
            order++;
            size /= 1024;
        }
        return $"{size:0.##} {sizes[order]}";
    }

    /// <summary>
    /// Yields a fresh empty DTO first as an immediate signal, then mutates and re-yields the same
    /// updateDownload object after each stage. A consumer that keeps references therefore sees only
    /// its latest state. Progress changes during the download, but nothing is yielded until the
    /// download completes.
    /// </summary>
    public async IAsyncEnumerable<UpdateDownloadDTO> UpdateDownload(string siteName)
    {
        var updateDownload = new UpdateDownloadDTO();
        yield return new UpdateDownloadDTO();

        await Task.Delay(1000);

        var downloadedFilePath = Path.Combine(_downloadedTempDirectory, "APIUpdate.zip");

        // Removes the archive left by a previous run before downloading again.
        if (File.Exists(downloadedFilePath))
            File.Delete(downloadedFilePath);

        updateDownload.Status = UpdateStatus.DownloadProcessing;
        yield return updateDownload;

        await DownloadFileWithProgress(downloadedFilePath, _ftpRemoteFilePath, progress =>
        {
            updateDownload.Progress = progress;
        });

        updateDownload.Status = UpdateStatus.DownloadCompleted;
        yield return updateDownload;

        updateDownload.Status = UpdateStatus.ExtractingZIPFile;
        yield return updateDownload;

        var downloadedExtractFolderPath = Path.Combine(_downloadedTempDirectory, "APIUpdate");

        // Clears the previous extraction so no files from an older update remain; extraction also
        // overwrites.
        if (Directory.Exists(downloadedExtractFolderPath))
            Directory.Delete(downloadedExtractFolderPath, true);

        global::System.IO.Compression.ZipFile.ExtractToDirectory(downloadedFilePath, downloadedExtractFolderPath, true);

        updateDownload.Status = UpdateStatus.SetIISSettings;
        yield return updateDownload;

        // The configuration is passed to SaveToJsonFile with the IISUpdateAPP folder inside the
        // extracted archive. It names the running app's base directory as destination and the
        // extracted folder as source.
        var destinitionDirectory = Path.Combine(downloadedExtractFolderPath, "IISUpdateAPP");

        new IISConfiguration()
        {
            SiteName = siteName,
            Type = IISConfiguration.IISType.Normal,
            DestinationDirectory = AppDomain.CurrentDomain.BaseDirectory,
            SourceDirectory = downloadedExtractFolderPath,
        }.SaveToJsonFile(destinitionDirectory);

        updateDownload.Status = UpdateStatus.Finished;
        yield return updateDownload;
    }

    /// <summary>
    /// Ends with no items if a run is already active on this instance. Progress goes through a
    /// channel of capacity one with DropOldest, so a slow consumer receives only the newest status.
    /// ContinueWith completes the writer however the task ends, which lets ReadAllAsync finish. The
    /// await afterwards then surfaces any failure from the task.
    /// </summary>
    public async IAsyncEnumerable<UpdateDownloadVO> UpdateAPI(string appPoolId, [global::System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken ct = default)
    {
        if (IsUpdateRunning)
            yield break;

        // Initialize update process
        IsUpdateRunning = true;
        UpdateStepIndex = 0;
        UpdateBE updateBE = new();


        // Create a channel for real-time updates
        var channel = Channel.CreateBounded<UpdateDownloadVO>(new BoundedChannelOptions(1)
        {
            FullMode = BoundedChannelFullMode.DropOldest //There are non issue to miss any output
        });

        var writer = channel.Writer;
        // The callback runs on a background thread. TryWrite never blocks, because a full channel
        // drops its oldest item.
        var updateTask = Task.Run(
                () => updateBE.IISSiteUpdateDownload(appPoolId, update =>
                {
                    // Update internal state
                    this.UpdateStepIndex = (int)update.Status;
                    this.UpdateDownloadVO.Status = update.Status;
                    this.UpdateDownloadVO.Progress = update.Progress;

                    // Write to channel
                    writer.TryWrite(update);
                }),
                ct);

        // Close the channel once the update has ended so the stream below finishes
        _ = updateTask.ContinueWith(_ => writer.TryComplete(), TaskScheduler.Default);

        // Stream updates as they come in
        await foreach (var update in channel.Reader.ReadAllAsync(ct))
        {
            yield return update;
        }

        // Ensure update completes
        await updateTask;
        // Cleared only after the update task has finished, so the next call can start a new run.
        IsUpdateRunning = false;
    }


}
