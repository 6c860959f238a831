/* Stand-in for kernel32's WriteProfileString on Linux: sets key=value in [section]
   of win.ini in the folder that WINDIR names, through GLib's GKeyFile. */
#include <glib.h>

int WriteProfileString(const char *section, const char *key, const char *value)
{
    gchar *path = g_build_filename(g_getenv("WINDIR"), "win.ini", NULL);
    GKeyFile *ini = g_key_file_new();
    GError *err = NULL;
    int ok = 0;

    /* A missing win.ini starts empty; one that can't be read is not overwritten. */
    if (g_key_file_load_from_file(ini, path, G_KEY_FILE_KEEP_COMMENTS, &err)
        || g_error_matches(err, G_FILE_ERROR, G_FILE_ERROR_NOENT))
    {
        g_key_file_set_string(ini, section, key, value);
        ok = g_key_file_save_to_file(ini, path, NULL);
    }
    g_clear_error(&err);
    g_key_file_free(ini);
    g_free(path);
    return ok;
}
