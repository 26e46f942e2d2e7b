/// <summary>
/// How the update ended; the number keys the failure window's texts in UpdateLocalize
/// (error_N, txt_ok_N, txt_cancel_N).
/// </summary>
public enum EUpdateResult
{
    success = 0,
    bind_server_failure = 1,
    server_maintenance = 2,
    upgrade_application = 3,
    use_wifi = 4,
    disk_not_enough = 5,
    download_failure = 6,
    invalid_app_url = 7,
    app_not_valid = 8,
}
