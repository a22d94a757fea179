/// <summary>
/// Типы ошибок при запросах к API.
/// </summary>
public enum ErrorCode
{
	/// <summary>
	/// Undefined is the zero default, so an ErrorCode field that is never assigned reads as
	/// Undefined. The other values fall into bands: client codes from 1001, PrimaryUrl input checks
	/// from 501, session and account states from 600, and No_Internet_Connection set apart at
	/// 100500. Casting a code not listed here to ErrorCode still succeeds, but it yields an unnamed
	/// value.
	/// </summary>
	Undefined = 0,
	
	#region Сетевые ошибки с кодами 1001+

	/// <summary>
	/// Восстановление гостевой сессии.
	/// </summary>
	GuestSessionRestore = 1001,

	/// <summary>
	/// Превышение количества попыток подключиться к серверу.
	/// </summary>
	ConnectionTimeMaxedOut = 1002,

	/// <summary>
	/// Не удалось загрузить файл.
	/// </summary>
	DownloadFile = 1003,

	/// <summary>
	/// Не выбран скин.
	/// UIAuthCharacterSelection
	/// </summary>
	SkinNotSelected = 1004,
	#endregion

	#region Ошибки из PrimaryUrl 501+
	/// <summary>
	/// Длина EMAIL меньше нормального значения.
	/// </summary>
	ERR_INPUT_EMAIL_LENGTH = 501,

	/// <summary>
	/// EMAIL не правильный.
	/// </summary>
	ERR_INPUT_EMAIL_FORMAT = 502,

	/// <summary>
	/// Адрес EMAIL повторяется.
	/// </summary>
	ERR_INPUT_EMAIL_UNIQUE = 503,

	/// <summary>
	/// Длина пароля меньше нормального значения.
	/// </summary>
	ERR_INPUT_PASSWD_LENGTH = 504,

	/// <summary>
	/// Длина имени меньше нормального значения.
	/// </summary>
	ERR_INPUT_NAME_LENGTH = 505,

	/// <summary>
	/// Техническое обслуживание проекта.
	/// </summary>
	ERR_PROJECT_MAINTENANCE = 600,

	/// <summary>
	/// Сессия авторизации исчерпана.
	/// </summary>
	ERR_SESSION_EXPIRED = 601,

	/// <summary>
	/// Сессия авторизации не совпадает с другой по какой-то причине.
	/// </summary>
	ERR_SESSION_MISMATCH = 602,

	/// <summary>
	/// Пользователь заблокирован.
	/// </summary>
	ERR_USER_BLOCKED = 603,
	#endregion

	/// <summary>
	/// Отсутствует интернет.
	/// </summary>
	No_Internet_Connection = 100500
}
