namespace BrarovoExport.Core.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("BrarovoExport.Core.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Файл: {0}; документов: {1}; записей: {2}.
        /// </summary>
        internal static string ExportDataCommentMask {
            get {
                return ResourceManager.GetString("ExportDataCommentMask", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Дата выгрузки;Время выгрузки;Начало периода;Конец периода;Документов;Записей.
        /// </summary>
        internal static string ExportDataDataTime {
            get {
                return ResourceManager.GetString("ExportDataDataTime", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на {0};{1};{2};{3};{4};{5}.
        /// </summary>
        internal static string ExportItem {
            get {
                return ResourceManager.GetString("ExportItem", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось выгрузить данные в файл {0}.
        /// </summary>
        internal static string UnableToExportToFileErrorMessage {
            get {
                return ResourceManager.GetString("UnableToExportToFileErrorMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Выгрузка от .
        /// </summary>
        internal static string UnloadedFilesInfo {
            get {
                return ResourceManager.GetString("UnloadedFilesInfo", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Выгруженные файлы:.
        /// </summary>
        internal static string UnloadingInfo {
            get {
                return ResourceManager.GetString("UnloadingInfo", resourceCulture);
            }
        }
    }
}
