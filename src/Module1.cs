/*
 * Installs each font file named on the command line by copying it into the Windows fonts folder,
 * registering it with AddFontResource, sending a notification message and adding a fonts entry
 * through WriteProfileString. Main calls InstallFont once per argument. Both methods append
 * one-digit result codes to the shared _ExitCode string, which WriteFile logs after each argument.
 * At the end the accumulated digits are parsed as the process exit code.
 */
using System;
using System.Runtime.InteropServices;
using IOPath = System.IO.Path;
using IODirectory = System.IO.Directory;
using IOFile = System.IO.File;

namespace InstallFont
{
    static class Module1
    {
        #region 定数

        /// <summary>
        /// 正常終了
        /// </summary>
        private const int C_SUCCESS = 1;

        /// <summary>
        /// ファイルなし
        /// </summary>
        private const int C_FILE_NOTEXISTS = 2;

        /// <summary>
        /// ファイルコピーエラー
        /// </summary>
        private const int C_FILE_COPYERR = 3;

        /// <summary>
        /// フォント登録エラー
        /// </summary>
        private const int C_ADDFONT_ERR = 4;

        /// <summary>
        /// WriteProfileStringエラー
        /// </summary>
        private const int C_WRITE_PRO_ERR = 5;

        /// <summary>
        /// Mainで例外
        /// </summary>
        private const int C_MAIN_EXCE = 8;

        /// <summary>
        /// フォントインストールで例外
        /// </summary>
        private const int C_INS_EXCE = 9;

        #endregion

        #region 外部関数

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern int WriteProfileString(string lpszSection, string lpszKeyName, string lpszString);

        [DllImport("gdi32")]
        public static extern int AddFontResource(string lpFileName);

        [DllImport("user32.dll")]
        public static extern int SendMessage(int hWnd, uint Msg, int wParam, int lParam);

        #endregion

        #region メンバ

        /// <summary>
        /// 終了コード
        /// </summary>
        private static string _ExitCode;

        #endregion

        [STAThread]
        public static void Main(string[] args)
        {
            // Starts empty because each argument's outcome is appended as a digit. For example, if
            // the first argument succeeds and the second file is missing, the string becomes "12"
            // and the exit code is 12.
            _ExitCode = "";

            try
            {
                if (args != null)
                {
                    foreach (string s in args)
                    {
                        if (InstallFont(s))
                        {
                            _ExitCode += C_SUCCESS.ToString();
                        }
                        // Logs the cumulative string so far, not just this argument's digit.
                        WriteFile(_ExitCode);
                    }
                }

            }
            catch (Exception)
            {
                _ExitCode += C_MAIN_EXCE;
                WriteFile(_ExitCode);

            }

            // With no arguments the string stays empty and parsing fails, giving -1. Enough
            // appended digits to exceed the int range also give -1.
            if (int.TryParse(_ExitCode, out int code))
            {
                Environment.ExitCode = code;
            }
            else
            {
                Environment.ExitCode = -1;
            }
            WriteFile(_ExitCode);
            WriteFile(Environment.ExitCode.ToString());
        }

        /// <summary>
        /// フォントインストール
        /// </summary>
        /// <param name="filePath">フォント</param>
        /// <returns>成功の場合はTrue、失敗の場合はFalse</returns>
        private static bool InstallFont(string filePath)
        {
            try
            {
                // This path is built before the existence check, so if WINDIR is unset
                // Path.Combine throws and the outer catch records 9.
                string dest = IOPath.Combine(Environment.GetEnvironmentVariable("WINDIR"), "fonts", IOPath.GetFileName(filePath));                

                //ファイル存在チェック
                if (!IOFile.Exists(filePath))
                {
                    _ExitCode += C_FILE_NOTEXISTS;
                    return false;
                }

                //ファイルコピー
                try
                {
                    // Overwrites any existing file of the same name in the fonts folder.
                    IOFile.Copy(filePath, dest, true);
                }
                catch (Exception)
                {
                    _ExitCode += C_FILE_COPYERR;
                    return false;
                }

                #region フォント登録

                // AddFontResource returns the number of fonts added, so 0 means none were
                // registered.
                if (AddFontResource(dest) == 0)
                {
                    _ExitCode += C_ADDFONT_ERR;
                    return false;
                }

                #endregion

                //他のアプリケーションに変更を通知
                try
                {
                    // Exceptions here are swallowed, so this step never changes the result or the
                    // exit code.
                    SendMessage(0xffff, 0x001d, 0, 0);
                }
                catch (Exception)
                {
                }

                #region レジストリにフォント名とファイル名登録

                // For "foo.ttf" this writes key "foo(TrueType)" with value "foo.ttf" in the fonts
                // section. A return of 0 means the write failed.
                if (WriteProfileString("fonts", IOPath.GetFileNameWithoutExtension(dest) + "(TrueType)", IOPath.GetFileName(dest)) == 0)
                {
                    _ExitCode += C_WRITE_PRO_ERR;
                    return false;
                }

                #endregion                
            }
            catch (Exception)
            {
                _ExitCode += C_INS_EXCE;
                return false;
            }

            // Success is reported only here, and Main then appends 1. A failed install leaves its
            // own error digit instead.
            return true;
        }

        /// <summary>
        /// 文字列をファイルへ出力
        /// </summary>
        /// <param name="msg">文字列</param>
        private static void WriteFile(string msg)
        {
            string dir = IOPath.Combine(AppDomain.CurrentDomain.BaseDirectory, "log");
            // Creates the log folder beside the executable if it is missing. AppendAllText then
            // creates or extends the log file.
            IODirectory.CreateDirectory(dir);
            IOFile.AppendAllText(IOPath.Combine(dir, "InstallFont.log"), msg + Environment.NewLine);
        }
    }
}
