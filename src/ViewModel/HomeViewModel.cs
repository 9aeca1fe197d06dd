/*
 * Backs the home window of a tool that manages Revit add-in manifests for each installed Revit
 * version. The constructor runs InitProperty, LoadPlugins and then MonitorFolder. File watchers on
 * the add-in folders send every change to FileChangeEvent, which runs on the UI thread and
 * rebuilds the shared Plugins list. Commands switch plugins on or off, load one once, open folders
 * or the website, and start Revit after cleaning up invalid manifests. The two update checks
 * download a package while showing a progress window, then either run an installer or unzip over
 * the running program and restart it.
 */
using Autodesk.RevitAddIns;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using CALVADOR.Plugin.Tools.Component;
using CALVADOR.Plugin.Tools.Component.Http;
using CALVADOR.Plugin.Tools.Model;
using CALVADOR.Plugin.Tools.Model.Dtos;
using CALVADOR.Plugin.Tools.Model.Enum;
using CALVADOR.Plugin.Tools.Views;

namespace CALVADOR.Plugin.Tools.ViewModel
{
    public class HomeViewModel : NotifyPropertyChanged
    {

        /// <summary>
        /// Watchers keyed by the root folder they observe; TryAdd keeps the first watcher for a
        /// path. The dictionary is created in InitProperty, so MonitorFolder and
        /// EnableMonitorFolder only work after InitProperty has run.
        /// </summary>
        private ConcurrentDictionary<string, FileSystemWatcher> FileWatchers;
        /// <summary>
        /// The order matters: InitProperty must create the plugin collection and the watcher
        /// dictionary before LoadPlugins fills the list and MonitorFolder adds watchers to the
        /// dictionary.
        /// </summary>
        public HomeViewModel()
        {
            InitProperty();
            LoadPlugins();
            MonitorFolder();
        }
        /// <summary>
        /// 插件开关命令
        /// </summary>
        public DelegetCommand CheckedPluginIsEnbleCommand
        {
            // Each read of a command property builds a new DelegetCommand that wraps the handler
            // method named in it.
            get { return new DelegetCommand(CheckedPluginIsEnble); }
        }
        public DelegetCommand UnCheckedPluginIsEnbleCommand
        {
            get { return new DelegetCommand(UnCheckedPluginIsEnble); }
        }
        /// <summary>
        /// 单次加载命令
        /// </summary>
        public DelegetCommand LoadOnetimeCommand
        {
            get { return new DelegetCommand(LoadOnetime); }
        }
        /// <summary>
        /// 打开清单所在文件夹
        /// </summary>
        public DelegetCommand OpenPluginPathCommand
        {
            get
            {
                return new DelegetCommand(OpenPluginPath);
            }
        }
        /// <summary>
        /// 更多设置页
        /// </summary>
        public DelegetCommand MoreSettingsCommand { get => new DelegetCommand(ShowMoreSetting); }
        /// <summary>
        /// 官网
        /// </summary>
        public DelegetCommand OpenOfficialSiteCommand { get => new DelegetCommand(OpenOfficialSite); }
        /// <summary>
        /// 启动 Revit
        /// </summary>
        public DelegetCommand StartupRevitCommand => new DelegetCommand(StartupRevit);
        /// <summary>
        /// 检查更新
        /// </summary>
        public DelegetCommand CheckUpdateCommand { get => new DelegetCommand(CheckUpdate); }
        public DelegetCommand CheckUpdateForToolCommand { get => new DelegetCommand(CheckUpdateForTools); }

        public Home HomeWindow { get; set; }
        /// <summary>
        /// 已选中的Revit版本
        /// </summary>
        private string _selectedRevitVersion { get; set; }
        /// <summary>
        /// Any assignment reloads the plugin list for the new year, even if the value is unchanged.
        /// This is why InitProperty creates Plugins before it assigns this property the first time.
        /// </summary>
        public string SelectedRevitVersion
        {
            get { return _selectedRevitVersion; }
            set
            {
                _selectedRevitVersion = value;
                OnPropertyChanged(nameof(SelectedRevitVersion));
                LoadPlugins();
            }
        }
        /// <summary>
        /// 已选中语言
        /// </summary>
        private Language _language { get; set; }
        public Language Language
        {
            get { return _language; }
            set
            {
                _language = value;
                OnPropertyChanged(nameof(Language));
            }
        }
        /// <summary>
        /// 支持的Revit版本
        /// </summary>
        public IEnumerable<Revit> Revits { get; set; }
        /// <summary>
        /// 模块列表
        /// </summary>
        private ObservableCollection<ListViewPlugins> plugins { get; set; }
        public ObservableCollection<ListViewPlugins> Plugins
        {
            get { return plugins; }
            set
            {
                plugins = value;
                OnPropertyChanged(nameof(Plugins));
            }
        }

        /// <summary>
        /// Returns the "update" label only when an installed version is found both in the registry
        /// and locally; if either is null it returns the "download" label.
        /// </summary>
        public string CheckUpdateForPlugin
        {
            get
            {
                var distVersion = App.GetVersionFromRegistry();
                var pkgVersion = App.GetVersionFromLocal();
                if (distVersion != null && pkgVersion != null)
                {
                    return "建模助手更新";
                }
                return "建模助手下载";
            }
        }

        /// <summary>
        /// 工具更新
        /// </summary>
        public async void CheckUpdateForTools(object obj)
        {
            // Fetches the latest tool release and stops with an exception when no data comes back.
            // Versions are compared field by field, so 1.2.10 counts as newer than 1.2.9.
            var result = await HttpUtils.GetAsync<ZHResponse<ExternalToolUpdateLogsDto>>(Apis.GetLastVersionForTool);
            if (result?.Data == null)
            {
                throw new Exception("远程服务异常");
            }
            var newVersion = new Version(result?.Data.Version);
            var version = new Version(System.Windows.Forms.Application.ProductVersion);
            if (newVersion > version)
            {
                if (MessageBox.Show($"发现新版本：v{result.Data.Version}，是否更新？", "版本更新", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                    // The package is saved into the current working directory. A null path means
                    // the download failed and its error has already been shown.
                    var filePath = await DownLoadApplication(result?.Data.FilePath, System.IO.Directory.GetCurrentDirectory());
                    if (filePath != null && MessageBox.Show("下载完成，重启完成更新", "安装", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                    {
                        // Update sequence: the running executable is moved to a unique name in the
                        // temp folder, which frees its original path. The archive is then
                        // extracted into the working directory and deleted. Finally the handler on
                        // Exit starts whatever file now sits at the original executable path, and
                        // the app shuts down.
                        App.IsClosed = true;
                        var outputPath = System.IO.Directory.GetCurrentDirectory();
                        var exeFilePath = Assembly.GetEntryAssembly().Location;
                        var outputExeFilePath = Path.GetTempPath() + Guid.NewGuid().ToString();
                        File.Move(exeFilePath, outputExeFilePath);
                        ZipHelper.UnZip(filePath, outputPath, true);
                        File.Delete(filePath);
                        System.Windows.Application.Current.Exit += (s, e) =>
                        {
                            Process.Start(exeFilePath);
                        };
                        System.Windows.Application.Current.Shutdown();
                    }
                }
            }
            else
            {
                MessageBox.Show($"当前为最新版本：v{version}");
            }
        }

        /// <summary>
        /// 检查更新
        /// </summary>
        public async void CheckUpdate(object obj)
        {
            // Takes the newest log entry by CreatedTime. If its version is missing or cannot be
            // parsed, TryParse leaves newVersion null, and a null Version never compares greater,
            // so the user sees the "latest version" message.
            var logs = (await App.GetApplicationInfoAsync()).Logs;
            var item = logs?.OrderByDescending(x => x.CreatedTime).FirstOrDefault();
            Version.TryParse(item?.Version, out var newVersion);
            var distVersion = App.GetVersionFromRegistry();
            var pkgVersion = App.GetVersionFromLocal();
            var message = string.Empty;
            var url = string.Empty;
            // When either installed version cannot be read, the product is treated as not
            // installed and the download page of the official site is opened instead.
            if (distVersion == null || pkgVersion == null)
            {
                OpenOfficialSite("/downfile");
                return;
            }
            // An update is offered if the remote version is newer than either the local package
            // version or the registry version. For example, remote 2.1.0 against local 2.0.5 gives
            // the prompt.
            if (newVersion > pkgVersion || newVersion > distVersion)
            {
                message = "发现新版本，是否马上更新？";
                url = item.DownloadUrl;
            }
            else
            {
                MessageBox.Show("已是最新版本");
                return;
            }
            if (MessageBox.Show(message, "提示", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                // If the log entry has no download link, the product's general download URL is
                // used instead.
                if (string.IsNullOrWhiteSpace(url))
                {
                    url = (await App.GetProductAsync()).DownloadUrl;
                }
                // Installation goes ahead only once no Revit process is running. A failed download
                // passes null to InstallApplication, which then reports the missing package.
                if (CheckIsRevitRunning())
                {
                    InstallApplication(await DownLoadApplication(url));
                }
            }

        }

        /// <summary>
        /// The file name is taken from the last segment of the URL. When no folder is given, the
        /// file goes into a fixed folder on drive C, which is created if it does not exist. An
        /// existing file with the same name is overwritten.
        /// </summary>
        public async Task<string> DownLoadApplication(string url, string save = null)
        {
            Stream fs = null;
            Stream respStream = null;
            DownProgressBar downProgressBar = new DownProgressBar();
            var fileName = Path.GetFileName(url);
            WebRequest request = WebRequest.Create(url);
            request.Method = "GET";
            var savePath = Path.Combine(save ?? "C:\\JianMoZhuShou", fileName);
            var saveDir = Path.GetDirectoryName(savePath);
            if (!Directory.Exists(saveDir))
            {
                Directory.CreateDirectory(saveDir);
            }
            try
            {
                using WebResponse response = await request.GetResponseAsync();
                // The Content-Length, cast to int, becomes the maximum of the progress bar.
                var total = (int)response.ContentLength;
                Dispatcher.Invoke(() =>
                {
                    downProgressBar.SetMaxLength(total);
                    downProgressBar.Show();
                }, DispatcherPriority.Background);
                respStream = response.GetResponseStream();
                // Copies the response in 1024-byte chunks and sends the running total to the
                // progress bar after each chunk. For a 3000-byte file the bar receives 1024, 2048
                // and 3000.
                byte[] bytes = new byte[1024];
                int readLength = 0;
                using (fs = new FileStream(savePath, FileMode.Create))
                {
                    int length = 0;
                    while ((length = respStream.Read(bytes, 0, bytes.Length)) > 0)
                    {
                        readLength += length;
                        fs.Write(bytes, 0, length);
                        await Dispatcher.InvokeAsync(() =>
                        {
                            downProgressBar?.SetCurrentLength(readLength);
                        }, DispatcherPriority.Background);
                    }
                }
                Dispatcher.Invoke(() =>
                {
                    downProgressBar.Close();
                }, DispatcherPriority.Background);
            }
            catch (Exception ex)
            {
                // Any failure in the request, the reading or the writing disposes the streams,
                // closes the progress window, shows the error and returns null. Callers treat null
                // as "no file".
                if (fs != null)
                    fs.Dispose();
                if (respStream != null)
                    respStream.Dispose();
                downProgressBar.Close();
                MessageBox.Show(ex.Message);
                return null;
            }
            return savePath;
        }

        /// <summary>
        /// 下载安装包完成后执行安装
        /// </summary>
        /// <param name="path"></param>
        public void InstallApplication(string path, string installFileName = null)
        {
            // A null or missing path only shows a message, so this method can take the result of
            // DownLoadApplication directly.
            if (!File.Exists(path))
            {
                MessageBox.Show("安装包不存在异常请重试");
                return;
            }
            string exePath = string.Empty;
            Action doSomethingAfterFinish = null;
            // Any extension containing "zip" is extracted into a sibling folder named after the
            // archive. The installer is then expected at Setup\Setup.exe for Setup.zip, unless
            // installFileName gives a different exe name.
            if (Path.GetExtension(path).Contains("zip"))
            {
                var name = Path.GetFileNameWithoutExtension(path);
                var dir = Path.Combine(Path.GetDirectoryName(path), name);
                //压缩包
                ZipHelper.UnZip(path, dir, true);
                exePath = $"{dir}{Path.DirectorySeparatorChar}{installFileName ?? name}.exe";
                doSomethingAfterFinish = () =>
                {
                    Directory.Delete(dir, true);
                    MessageBox.Show("更新完成");
                };
            }
            else
            {
                exePath = path;
            }
            // Blocks until the installer exits. Only then are the package and, for archives, the
            // extracted folder removed.
            Process process = Process.Start(exePath);
            process.WaitForExit();
            File.Delete(path);
            doSomethingAfterFinish?.Invoke();
        }

        //插件启用命令
        public void CheckedPluginIsEnble(object param)
        {
            ChangePluginStatus(param, true);
        }
        //插件停用命令
        public void UnCheckedPluginIsEnble(object param)
        {
            ChangePluginStatus(param, false);
        }
        /// <summary>
        /// Reads the plugin's Type from the entry with the same name in the displayed list. It then
        /// picks only the merged plugins whose IsChecked is the opposite of the target, which are
        /// the ones whose state would actually change.
        /// </summary>
        private async void ChangePluginStatus(object param, bool isEnable)
        {
            var pluginName = param as string;
            var pluginInListView = plugins.FirstOrDefault(x => x.PluginName == pluginName);
            var plugin = GlobalConfig.MergePlugins().Where(x => x.PluginName == pluginName && x.IsChecked == !isEnable && x.Type == pluginInListView.Type);
            var assemblysNotExist = new List<Addin>();
            foreach (var item in plugin)
            {
                foreach (var addin in item.Addins)
                {
                    // An add-in whose status change returns false is collected. All collected
                    // add-ins are deleted after the loop, and a single message is shown for them.
                    if (!await addin.ChangeStatusAsync(isEnable))
                    {
                        assemblysNotExist.Add(addin);
                    }
                }
            }
            if (assemblysNotExist.Any())
            {
                foreach (var item in assemblysNotExist)
                {
                    await item.DeleteAsync();
                }
                MessageBox.Show("该插件程序集缺失，已移除");
            }
        }
        /// <summary>
        /// Turns monitoring off so the manifest changes made while enabling do not fire
        /// FileChangeEvent and get moved to the hidden folder. ChangePluginStatus is async void, so
        /// this method does not wait for it to finish.
        /// </summary>
        public void LoadOnetime(object param)
        {
            EnableMonitorFolder(false);
            ChangePluginStatus(param, true);
            // A one-shot 2000 ms timer (AutoReset false) disables the plugin again and turns
            // monitoring back on. Elapsed runs on a thread-pool thread, which is why
            // EnableMonitorFolder refreshes through the Dispatcher.
            var timer = new System.Timers.Timer(2000);
            timer.AutoReset = false;
            timer.Elapsed += (s, e) =>
            {
                ChangePluginStatus(param, false);
                EnableMonitorFolder(true);
                timer.Stop();
            };
            timer.Start();
        }

        public void ShowMoreSetting(object param)
        {
            var window = new MoreSettingView();
            window.ShowDialog();
        }
        /// <summary>
        /// Joins the configured site and the parameter with exactly one slash, so "base/" plus
        /// "/downfile" gives "base/downfile". A parameter that is not a string becomes null, and
        /// the exception from TrimStart is rethrown.
        /// </summary>
        public void OpenOfficialSite(object param)
        {
            string officialSite = GlobalConfig.SystemSetting.OfficialWebsite;
            try
            {
                var url = param as string;
                officialSite = officialSite.TrimEnd('/') + "/" + url.TrimStart('/');
            }
            catch (Exception)
            {
                throw;
            }
            Process.Start(new ProcessStartInfo(officialSite));
        }


        /// <summary>
        /// 启动Revit，启动前检查并可清除无效的插件清单
        /// </summary>
        /// <param name="param"></param>
        public void StartupRevit(object param)
        {
            // The start button stays disabled while this runs and is enabled again on every way
            // out.
            HomeWindow.Startup_btn.IsEnabled = false;
            var revit = Revits.FirstOrDefault(x => x.Year == SelectedRevitVersion);
            if (SelectedRevitVersion == null)
            {
                MessageBox.Show("此计算机中未安装此版本Revit");
                HomeWindow.Startup_btn.IsEnabled = true;
                return;
            }
            var addins = new List<string>();
            // Gathers top-level .addin manifests for the selected year from the machine and user
            // add-in folders and from each one's hidden subfolder. File names containing
            // "Autodesk" are then left out.
            var addinPath = Path.Combine(AddinHelper.AddinsPath, SelectedRevitVersion);
            var addinHidePath = Path.Combine(addinPath, "ZH临时隐藏");
            var userAddinPath = Path.Combine(AddinHelper.UsersAddinsPath, SelectedRevitVersion);
            var userAddinHidePath = Path.Combine(userAddinPath, "ZH临时隐藏");
            if (Directory.Exists(addinPath))
                addins.AddRange(Directory.GetFiles(addinPath, "*.addin", SearchOption.TopDirectoryOnly));
            if (Directory.Exists(addinHidePath))
                addins.AddRange(Directory.GetFiles(addinHidePath, "*.addin", SearchOption.TopDirectoryOnly));
            if (Directory.Exists(userAddinPath))
                addins.AddRange(Directory.GetFiles(userAddinPath, "*.addin", SearchOption.TopDirectoryOnly));
            if (Directory.Exists(userAddinHidePath))
                addins.AddRange(Directory.GetFiles(userAddinHidePath, "*.addin", SearchOption.TopDirectoryOnly));
            addins.RemoveAll(x => Path.GetFileName(x).Contains("Autodesk"));
            var invalidAddins = new List<string>();
            foreach (var item in addins)
            {
                // A manifest counts as invalid when any assembly it references does not exist on
                // disk.
                if (AddinHelper.GetAssemblyByAddin(item).Select(x => !File.Exists(x)).Where(x => x).Any())
                {
                    invalidAddins.Add(item);
                }
            }
            if (invalidAddins.Any())
            {
                var delNames = invalidAddins.Select(x => Path.GetFileName(x));
                var content = string.Join("\n", delNames);
                // Lists the invalid file names, one per line, and deletes them only if the user
                // answers Yes. Revit starts either way.
                var res = MessageBox.Show($"检查到无效的文件，是否需要清除？\n{content}", "提示", MessageBoxButton.YesNo);
                if (res == MessageBoxResult.Yes)
                {
                    AddinHelper.DeletePlugin(invalidAddins);
                }
            }
            try
            {
                // Starts Revit.exe from the install folder of the selected year and passes the
                // stored language as the /language argument. A failure to start only re-enables
                // the button.
                Process.Start(revit.InstallPath + "\\Revit.exe", $"/language {_language}");
                HomeWindow.Startup_btn.IsEnabled = true;
            }
            catch (Exception ex)
            {
                HomeWindow.Startup_btn.IsEnabled = true;
            }
        }

        [Obsolete("", true)]
        public void DeletePlugin(IEnumerable<string> addins)
        {
            if (addins.Any())
            {
                var notRemovePlugins = addins.ToList();
                var ret = addins.Where(x => x.Contains(AddinHelper.ApplicationPluginsPath)).Select(dir =>
                {
                    var hides = Directory.GetFiles(dir, "*.hide", SearchOption.AllDirectories);
                    var normals = Directory.GetFiles(dir, "*.addin", SearchOption.AllDirectories);
                    return hides.Union(normals);
                }).SelectMany(x => x);
                notRemovePlugins.RemoveAll(x => x.Contains(AddinHelper.ApplicationPluginsPath));

                AddinHelper.DeletePlugin(notRemovePlugins.Union(ret));
            }
        }
        /// <summary>
        /// Revit版本更新插件
        /// </summary>
        public void LoadPlugins()
        {
            // Clears and refills the existing collection instead of replacing it, so the view
            // stays bound to the same instance.
            plugins.Clear();
            foreach (var item in GlobalConfig.MergePlugins(SelectedRevitVersion))
            {
                plugins.Add(item);
            }
        }

        /// <summary>
        /// 监听文件夹
        /// </summary>
        public void MonitorFolder()
        {
            // Watches up to three roots: machine add-ins, user add-ins and application plugins. A
            // root is added only if its folder exists.
            var addins = AddinHelper.AddinsPath;
            if (Directory.Exists(addins))
            {
                FileWatchers.TryAdd(addins, new FileSystemWatcher(addins));
            }
            var userAddins = AddinHelper.UsersAddinsPath;
            if (Directory.Exists(userAddins))
            {
                FileWatchers.TryAdd(userAddins, new FileSystemWatcher(userAddins));
            }
            var userAppPlugins = AddinHelper.ApplicationPluginsPath;
            if (Directory.Exists(userAppPlugins))
            {
                FileWatchers.TryAdd(userAppPlugins, new FileSystemWatcher(userAppPlugins));
            }
            foreach (var item in FileWatchers)
            {
                // Only file and directory name changes are reported, including those in
                // subfolders. All four event kinds go to FileChangeEvent.
                item.Value.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName;
                item.Value.BeginInit();
                item.Value.Created += FileChangeEvent;
                item.Value.Changed += FileChangeEvent;
                item.Value.Renamed += FileChangeEvent;
                item.Value.Deleted += FileChangeEvent;
                item.Value.IncludeSubdirectories = true;
                item.Value.EnableRaisingEvents = true;
                item.Value.EndInit();
            }
        }

        /// <summary>
        /// Switches every watcher on or off. In both cases it then reloads the global plugin data
        /// and the list on the UI thread.
        /// </summary>
        public void EnableMonitorFolder(bool enable)
        {
            foreach (var item in FileWatchers)
            {
                item.Value.EnableRaisingEvents = enable;
            }
            Dispatcher.Invoke(() =>
            {
                App.UpdateGlobalPlugins();
                LoadPlugins();
            });
        }

        /// <summary>
        /// 文件变更事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void FileChangeEvent(object sender, FileSystemEventArgs e)
        {
            // Watcher events arrive on background threads, so all the work, including the 300 ms
            // wait, runs synchronously on the UI thread.
            Dispatcher.Invoke(() =>
            {
                //当对某个版本新建或重命名.addin配置文件时，将其移入临时隐藏文件夹
                var watcher = sender as FileSystemWatcher;
                var year = string.Empty;
                if (watcher.Path == AddinHelper.AddinsPath || watcher.Path == AddinHelper.UsersAddinsPath)
                {
                    int i = 0;
                    // e.Name is relative to the watched root, so its first segment is taken as the
                    // year folder: "2022\Foo.addin" gives "2022". Changes outside the folder of an
                    // installed Revit year are ignored.
                    string dirName = e.Name;
                    if ((i = e.Name.IndexOf(Path.DirectorySeparatorChar)) > 0)
                    {
                        dirName = e.Name.Substring(0, i);
                    }
                    year = GlobalConfig.Revits.FirstOrDefault(x => x.GetYear() == dirName)?.GetYear();
                    if (string.IsNullOrWhiteSpace(year))
                    {
                        return;
                    }
                    if (e.ChangeType == WatcherChangeTypes.Created || e.ChangeType == WatcherChangeTypes.Renamed)
                    {
                        var file = new FileInfo(e.FullPath);
                        // The extension check is case-sensitive, so ".ADDIN" is ignored.
                        if (!file.Extension.Equals(".addin"))
                        {
                            return;
                        }
                        // Only a new manifest that is not already known and sits directly in the
                        // year folder is moved. A file inside the hidden subfolder has the year
                        // folder as its parent rather than the root, so moving it does not trigger
                        // another move.
                        if (!GlobalConfig.Addins.Union(GlobalConfig.UserAddins).Any(x => x.Path == file.FullName)
                            && file.Directory.Parent.FullName == watcher.Path)
                        {
                            try
                            {
                                string folder = Path.Combine(file.DirectoryName, "ZH临时隐藏");
                                if (!Directory.Exists(folder))
                                {
                                    Directory.CreateDirectory(folder);
                                }
                                 // Refreshes the file information and waits 300 ms before the
                                 // move. An existing file of the same name in the hidden folder
                                 // leaves the new file where it is, and errors are logged.
                                 file.Refresh();
                                Thread.Sleep(300);
                                string filePath = Path.Combine(folder, file.Name);
                                if (!File.Exists(filePath))
                                    file.MoveTo(filePath);
                            }
                            catch (Exception ex)
                            {
                                LogHelper.LogWrite(ex);
                            }
                        }
                    }
                }
                else
                {
                    // Changes under the application plugins root refresh the currently selected
                    // year.
                    year = SelectedRevitVersion;
                }
                App.UpdatePartPlugins(year);
                LoadPlugins();
            });
        }

        public void InitProperty()
        {
            // Installed Revits are sorted by year as numbers; a year that is not numeric makes
            // int.Parse throw. The query is deferred, so every enumeration builds new Revit
            // objects.
            Revits = GlobalConfig.Revits
                .Select(r => new { r, year = r.GetYear() })
                .OrderBy(a => int.Parse(a.year))
                .Select(a => new Revit()
                {
                    Year = a.year,
                    FullName = a.r.Name,
                    RevitVersion = a.r.Version,
                    InstallPath = a.r.InstallLocation
                });
            Plugins = new ObservableCollection<ListViewPlugins>();
            // Uses the saved year if an installed Revit has that year, otherwise the lowest
            // installed year. With no Revit installed, FirstOrDefault returns null and reading
            // Year throws.
            SelectedRevitVersion = !string.IsNullOrWhiteSpace(GlobalConfig.SystemSetting.SelectedRevitVersion)
                && GlobalConfig.Revits.Any(x => x.GetYear() == GlobalConfig.SystemSetting.SelectedRevitVersion)
                ? GlobalConfig.SystemSetting.SelectedRevitVersion : Revits.FirstOrDefault().Year;
            Language = GlobalConfig.SystemSetting.Language;
            FileWatchers = new ConcurrentDictionary<string, FileSystemWatcher>();
        }
        /// <summary>
        /// 打开插件程序集位置
        /// </summary>
        /// <param name="param"></param>
        public async void OpenPluginPath(object param)
        {
            // The parameter is the list of add-ins for one row, flattened to their assembly paths.
            // Only the first assembly is checked on disk, and if it is missing every add-in in the
            // list is deleted.
            var addins = param as List<Addin>;
            var assemblys = addins.SelectMany(x => x.GetAssembly());
            if (assemblys.Any())
            {
                if (!File.Exists(assemblys.First()))
                {
                    foreach (var item in addins)
                    {
                        await item.DeleteAsync();
                    }
                    MessageBox.Show("该插件程序集缺失已将其移至回收站", "提示", MessageBoxButton.OK, MessageBoxImage.None);
                    return;
                }
                ProcessStartInfo psi = new ProcessStartInfo("Explorer.exe");
                psi.UseShellExecute = false;
                psi.Verb = "runas";
                // Starts Explorer with /e,/select, followed by the distinct assembly paths joined
                // with commas.
                psi.Arguments = "/e,/select," + string.Join(",", assemblys.Distinct());
                Process.Start(psi);
            }
            else
            {
                // When the add-ins reference no assemblies, each one is deleted and a message is
                // shown once for every add-in.
                foreach (var item in addins)
                {
                    await item.DeleteAsync();
                    MessageBox.Show("该插件程序集缺失已将其移至回收站", "提示", MessageBoxButton.OK, MessageBoxImage.None);
                }
            }
        }

        /// <summary>
        /// Returns true only when no process named "Revit" is running. Answering Yes waits 1.5
        /// seconds and checks again, recursively, and answering No returns false, so callers stop.
        /// </summary>
        internal static bool CheckIsRevitRunning()
        {
            //检测Revit是否正在运行
            if (Process.GetProcessesByName("Revit").Any())
            {
                var res = MessageBox.Show("检测到正在运行Revit，请关闭后继续", "提示", MessageBoxButton.YesNo);
                if (res == MessageBoxResult.Yes)
                {
                    Thread.Sleep(1500);
                    return CheckIsRevitRunning();
                }
                return false;
            }
            return true;
        }

    }
}
