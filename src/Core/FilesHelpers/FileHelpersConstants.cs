namespace DranoTra.Core.FilesHelpers
{
    public static class FileHelpersConstants
	{
		//répertoire contenant les fichiers sans horodatage
		public const string FOLDER_NOTIME = "NOTIME";

		//répertoire contenant le backup automatique des fichiers détectés comme invalides dans le répertoire NOTIME
		public const string FOLDER_AUTO_MOVED = "AUTO_MOVED";

		//répoertoire contenant les fichiers horodatés
		public const string FOLDER_TIMESTAMPED = "TIMESTAMPED";

		//répertoire contenant les fichiers en cours d'horodatage
		public const string FOLDER_TEMP = "TEMP";

		//répertoire contenant une copie de la session de travail pour analyses, remis à plat lors de l'activation du monitoring en cours
		public const string FOLDER_WORK_ON_COPY = "WorkOnCopy";

		//répertoire contenant des échantillons de démonstration lors de la première utilisation du logiciel
		public const string FOLDER_DEMO_SAMPLES = "DemoSamples";

		//extension à rajouter à un fichier non datés pour qu'il soit ignoré lors de la détection des fichiers à horodater
		public const string FILE_IGNORE_EXTENSION = ".ignore";

		/// <summary>
		/// Names of the AUTO_MOVED subfolders: yyyy-MM-dd_HH-mm-ss followed by one or two digits, as
		/// DateTime "f" produces in Relocate.
		/// </summary>
		public const string SUBFOLDER_MANAGED_REGEX = "^\\d{4}-(?<months>0[1-9]|1[0-2])-(?<days>0[1-9]|1[0-9]|2[0-9]|3[0-1])_(?<hours>0[0-9]|1[0-9]|2[0-3])-(?<minutes>0[0-9]|[1-5][0-9])-[0-9]{2}-[0-9]{1,2}$";
	}
}
