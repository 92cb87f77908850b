using ProGen.CIL.Common;
using ProGen.CIL.Contracts;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using FastMember;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm;
using ProGen.UIL.Services;
using ProGen.UIL.Views;

namespace ProGen.PLL
{
    /// <summary>
    /// Класс хранения параметров, персистентный 
    /// </summary>
    [Serializable]
    [XmlRoot("Parameter")]
    [XmlType("Parameter")]
    public class Parameter : IParameter
    {
        /// <summary>
        /// One serializer and one accessor per instance, built from typeof(Parameter), so they
        /// handle the declared members, not members added by a derived type.
        /// </summary>
        XmlSerializer _serializer = new XmlSerializer(typeof(Parameter));
        /// <summary>
        /// FastMember accessor used by Save to copy every public member by name into a plain
        /// instance.
        /// </summary>
        TypeAccessor _accessor = TypeAccessor.Create(typeof(Parameter));
        TypeAccessor _accessorRouterBit = TypeAccessor.Create(typeof(RouterBit));
        IMain _main;

        /// <summary>
        /// One-shot switch, set by Load: the next Save call writes nothing and resets it, so
        /// exactly one save is skipped and later ones write again.
        /// </summary>
        bool _skipSave = false;

        /// <summary>
        /// минимальный диаметр чашечного сверла
        /// </summary>
        [Description("Диаметр отверстия, начиная с которого меняется тип сверла")]
        [DisplayName("Мин. диаметр чашечного сверла")]
        [Category("Сверление")]
        public virtual double MinHingeDiam { get; set; }
        /// <summary>
        /// максимальный диаметр чашечного сверла
        /// </summary>
        [Description("Диаметр, больше которого отверстие фрезеруется вместо сверления")]
        [DisplayName("Макс. диаметр чашечного сверла")]
        [Category("Сверление")]
        public virtual double MaxHingeDiam { get; set; }
        /// <summary>
        /// выход сквозного сверла, мм
        /// </summary>
        [Category("Сверление")]
        [DisplayName("Выход сквозного сверла")]
        [Description("Дополнительный ход сквозного сверла с другой стороный панели")]
        public virtual double ThroughHoleOut { get; set; }
        /// <summary>
        /// точность округления XY позиции отверстия
        /// </summary>
        [Category("Сверление")]
        [DisplayName("Округление координат отверстия")]
        [Description("Точность округления положения оси отверстия, знаков")]
        public virtual int HoleXYRound { get; set; }
        /// <summary>
        /// точность округления Z глубины  отверстия
        /// </summary>
        [DisplayName("Округление глубины отверстия")]
        [Description("Точность округления глубины отверстия, знаков")]
        [Category("Сверление")]
        public virtual int HoleZRound { get; set; }
        /// <summary>
        /// признак тылового сверления за один проход
        /// </summary>
        [DisplayName("Тыловое сверление в одном проходе")]
        [Description("Станок сверлит сверху и снизу за один проход")]
        [Category("Сверление")]
        public virtual bool BackHolesDrilling { get; set; }
        /// <summary>
        /// сквозные отверстия всегда сверлятся с лицевой стороны
        /// </summary>
        [Category("Сверление")]
        [Description("Всегда сверлить сквозные отверстия с лицевой стороны")]
        [DisplayName("Сквозные отверстия с лицевой")]
        public virtual bool ThroughHolesOnFace { get; set; }
        /// <summary>
        /// заменить сквозные отверстия 2-мя глухими сверху и снизу
        /// </summary>
        [Category("Сверление")]
        [DisplayName("Заменить сквозные отверстия глухими")]
        [Description("Сквозные отверстия заменяются 2 глухими")]
        public virtual bool ThroughHolesReplace { get; set; }
        /// <summary>
        /// не экспортировать отверстия
        /// </summary>
        [Category("Сверление")]
        [DisplayName("Не экспортировать отверстия")]
        [Description("Игнорировать сверление при экспорте ЧПУ")]
        public virtual bool IgnoreDrilling { get; set; }
        /// <summary>
        /// В некоторых контроллерах используется отрицательное значение глубины сверления
        /// </summary>
        [Description("Для некоторых моделей ЧПУ Xilog+")]
        [Category("Сверление")]
        [DisplayName("Отрицательная глубина отверстий")]
        public virtual bool NegativeDrillingValue { get; set; }
        /// <summary>
        /// rules for replacing holes
        /// </summary>
        [Description("Заменить отверстия в открытом проекте")]
        [Category("Сверление")]
        [DisplayName("Замена отверстий")]
        [PropertyGridEditor(TemplateKey = "HoleReplacementRulesTemplate")]
        public virtual List<string> HoleReplacment { get; set; }

        /// <summary>
        /// Drill list
        /// </summary>
        [DisplayName("Описание комплекта свёрл (магазин Beaver)")]
        [Description("Полное описание каждого сверла для Beaver")]
        [Category("Сверление")]
        public virtual DrillList DrillList { get; set; }

        /// <summary>
        /// Router list
        /// </summary>
        [DisplayName("Описание комплекта фрез (в магазине)")]
        [Description("Полное описание каждой фрезы")]
        [Category("Фрезерование")]
        public virtual RouterList RouterList { get; set; } = new RouterList();

        /// <summary>
        /// Теукщая фреза в шпинделе
        /// </summary>
        /// <value>The router bit.</value>
        [Browsable(false)]
        public virtual RouterBit RouterBit {get; set;}

        /// <summary>
        /// Switched on automatically whenever AutoRoute is turned on (see OnAutoRouteChanged).
        /// Turning AutoRoute off leaves this value unchanged.
        /// </summary>
        [Category("Фрезерование")]
        [DisplayName("Вычесть кромку")]
        [Description("Вычесть кромку и пересчитать габарит детали и положение элементов")]
        public virtual bool EdgeOffset { get; set; }

        /// <summary>
        /// Формировать фрезеровку контура автоматически все сегменты группируются в один круг
        /// </summary>
        [Category("Фрезерование")]
        [DisplayName("Автофрезерование по контуру")]
        [Description("Автоматическя фрезеровка по полному контура детали")]
        public virtual bool AutoRoute { get; set; }
        /// <summary>
        /// внутренний коэф. округления координат сегментов контура
        /// </summary>
        [Category("Фрезерование")]
        [DisplayName("Округление координат сегментов")]
        [Description("Точность округления координат и радиусов элементов контура, знаков")]
        public virtual int SegmentXYRound { get; set; }
        /// <summary>
        /// выход фрезы снизу детали
        /// </summary>
        [DisplayName("Выход фрезы снизу")]
        [Category("Фрезерование")]
        [Description("Выход фрезы снизу панели при обработке контура, мм")]
        public virtual double RoutingDepth { get; set; }

        /// <summary>
        /// Saw bladelist
        /// </summary>
        [Category("Пазование")]
        [DisplayName("Описание доступных пил")]
        [Description("Полное описание пил, доступных для пазования")]
        public virtual SawBladeList SawBladeList { get; set; } = new SawBladeList();

        /// <summary>
        /// путь к файлу макроса паза
        /// </summary>
        [Description("Путь к макросу паза")]
        [DisplayName("Макрос паза")]
        [Category("Пазование")]
        public virtual String SawMacroPath { get; set; }

        /// <summary>
        /// Position of SawBlade in SawBladeList, where -1 means none. It is kept in step by
        /// OnSawBladeChanged and, being public, is still written to the XML although hidden from
        /// the grid.
        /// </summary>
        [Browsable(false)]
        public virtual int SawBladeIndex { get; set; } = -1;
        /// <summary>
        /// Текущая пила
        /// </summary>
        /// <value>The saw blade.</value>
        [Browsable(false)]
        public virtual SawBlade SawBlade { get; set; }

        /// <summary>
        /// тип используемого алгоритма расчета паза
        /// </summary>
        [Browsable(false)]
        public virtual int GrooveType { get; set; }

        /// <summary>
        /// These protected On&lt;Property&gt;Changed methods follow the DevExpress MVVM POCO
        /// convention. They run after the matching virtual property changes, and only when the
        /// instance is a generated proxy; plain assignments on a new Parameter() skip them.
        /// </summary>
        protected void OnSawBladeChanged()
        {
            // SawBladeIndex becomes -1 when there is no list, the list is empty or no blade is
            // chosen. IndexOf also yields -1 when the chosen blade is not in the list.
            if (SawBladeList != null && SawBladeList.Any() && SawBlade != null)
                SawBladeIndex = SawBladeList.IndexOf(SawBlade);
            else
                SawBladeIndex = -1;
        }

        protected void OnGrooveTypeChanged()
        {
            // Only one cutting tool stays selected after the groove type changes. Value 3 drops
            // the saw blade, and every other value drops the router bit.
            if (GrooveType == 3)
                SawBlade = null;
            else
                RouterBit = null;
        }



        /// <summary>
        /// папка последнего открытого xml файла
        /// </summary>
        /// <value>The name of the last folder.</value>
        [Browsable(false)]
        [Category("Файлы и папки")]
        [DisplayName("Рабочая папка с файлами")]
        [Description("Путь к рабочей папке с файлами XML, запоминает путь к последнему открытому файлу")]
        public virtual string LastFolderName { get; set; }

        /// <summary>
        /// признак экспорта em в отдельную папку
        /// </summary>
        /// <value><c>true</c> if [export to folder]; otherwise, <c>false</c>.</value>
        [DisplayName("Экспорт ЧПУ в отдельную папку")]
        [Description("Создавать отдельную папку экспорта для каждого проекта")]
        [Category("Файлы и папки")]
        public virtual bool ExportToFolder { get; set; }
        /// <summary>
        /// правила формирования имени файла
        /// </summary>
        /// <value>The file name rules.</value>
        [Description("Задаать правила формирования названия файла ЧПУ")]
        [DisplayName("Название файла ЧПУ")]
        [PropertyGridEditor(TemplateKey = "FileNameRulesTemplate")]
        [Category("Файлы и папки")]
        public virtual string FileNameRules { get; set; }
        /// <summary>
        /// Признак создания LOG-файла при отправке файла на ЧПУ, это позволит определить возникающие ошибки последовательности работы задания в экспорте для решения возникших проблем
        /// </summary>
        /// <value><c>true</c> if [export CNC logging]; otherwise, <c>false</c>.</value>
        [Category("Файлы и папки")]
        [DisplayName("Логгирование экспорта ЧПУ")]
        [Description("Создавать лог CNC.log при экспорте ЧПУ")]
        public virtual bool ExportCncLogging { get; set; }
        /// <summary>
        /// translit file name and data
        /// </summary>
        [DisplayName("Транслитерация")]
        [Description("Транслитерация названия файла и ЧПУ кода")]
        [Category("Файлы и папки")]
        public virtual bool Translit { get; set; }

        /// <summary>
        /// active client list
        /// </summary>
        /// <value>The activ cnc.</value>
        [Browsable(false)]
        [XmlArray]
        public virtual List<int> ActiveCnc { get; set; } = new List<int>();

        /// <summary>
        /// TurnOver mode
        /// </summary>
        [Description(
            "Деталь можно переворачивать двумя способами:\r\n" +
            "- переворот вокруг оси X (продольные координаты не меняются)\r\n" +
            "- переворот вокруг оси Y (поперечные координаты не меняются)"
           )]
        [DisplayName("Ось переворота детали")]
        [Category("Геометрия")]
        [PropertyGridEditor(TemplateKey = "TurnOverRuleTemplate")]
        public virtual int TurnOverMode { get; set; }


        /// <summary>
        /// Автоповорот детали
        /// </summary>
        /// <value><c>true</c> if [auto rotate panel]; otherwise, <c>false</c>.</value>
        [Category("Геометрия")]
        [DisplayName("Автоповорот детали")]
        [Description("Деталь всегда расположена горизонтально")]
        public virtual bool AutoRotatePanel { get; set; }
        /// <summary>
        /// автоматически переворачивать деталь чтобы пласть с пазом или "лучшей стороной" была сверху
        /// </summary>
        /// <value><c>true</c> if [auto flip panel]; otherwise, <c>false</c>.</value>
        [DisplayName("Автопереворот детали")]
        [Category("Геометрия")]
        [Description("Пласть детали, где больше отверстий или есть паз будет верхней стороной")]
        public virtual bool AutoFlipPanel { get; set; }
        /// <summary>
        /// поворачиваем деталь так, чтобы паз шел вдоль верхнего торца
        /// </summary>
        [Description("Поворачиваем деталь так, чтобы паз шел вдоль верхнего торца")]
        [Category("Геометрия")]
        [DisplayName("Паз по верхнему торцу")]
        public virtual bool GrooveOnTopEdge { get; set; }
        /// <summary>
        /// поворачиваем деталь так, чтобы паз шел вдоль нижнего торца
        /// </summary>
        [Category("Геометрия")]
        [DisplayName("Паз по нижнему торцу")]
        [Description("Поворачиваем деталь так, чтобы паз шел вдоль нижнего торца")]
        public virtual bool GrooveOnBottomEdge { get; set; }
        /// <summary>
        /// поворачиваем деталь и всегда сверлим по верхнему торцу
        /// </summary>
        [Category("Геометрия")]
        [DisplayName("Сверление по верхнему торцу")]
        [Description("Поворачиваем деталь торцевым сверлением по верхнему торцу")]
        public virtual bool DrillOnTopEdge { get; set; }
        /// <summary>
        /// округление фрезой внутренних углов
        /// </summary>
        [Description("Делаем скругление фрезой внутренних прямых углов с указанным диаметром")]
        [Category("Геометрия")]
        [DisplayName("Округлить внутренние углы, ⌀ мм")]
        public virtual double InnerCornerRounding { get; set; }
        /// <summary>
        /// получить зеркальное отражение Y координаты
        /// </summary>
        [Description("Экспортировать зеркальное отражение Y координаты")]
        [Category("Геометрия")]
        [DisplayName("Экспортировать зеркально ось Y")]
        public virtual bool WoodWopMirrorFlipYExport { get; set; }
        /// <summary>
        /// получить зеркальное отражение X координаты
        /// </summary>
        [Description("Экспортировать зеркальное отражение X координаты")]
        [Category("Геометрия")]
        [DisplayName("Экспортировать зеркально ось X")]
        public virtual bool WoodWopMirrorFlipXExport { get; set; }
        /// <summary>
        /// шаг аппроксимации дуги линиями
        /// </summary>
        [Category("Геометрия")]
        [DisplayName("Шаг аппроксимации дуги Beaver")]
        [Description("Шаг аппроксимации дуги Beaver, мм")]
        public virtual double BeaverLinearStep { get; set; }
        /// <summary>
        /// Отображает кромки на детали
        /// </summary>
        [Description("Показать кромки на детали")]
        [Category("Геометрия")]
        [DisplayName("Показать кромки")]
        public virtual bool ViewEdges { get; set; }
        /// <summary>
        /// коэффициент отображения кромки на детали
        /// </summary>
        [Description("Настройка видимой толщины кромки")]
        [DisplayName("Коэф. толщины")]
        [Category("Геометрия")]
        public virtual double EdgeThickRate { get; set; } = 1.0;
        /// <summary>
        /// Список типов кромки
        /// </summary>
        [Description("Визуальное отображение кромок")]
        [Category("Геометрия")]
        [DisplayName("Стили отображения кромок")]
        public virtual EdgeListBase EdgeList { get; set; }

        /// <summary>
        /// признак создания отчета по проекту с ключом
        /// </summary>
        [DisplayName("Отчет по ключу")]
        [Category("Ключ")]
        [Description("Создать отчет по конфигурации ключа")]
        public virtual bool GuardantReport { get; set; }
        /// <summary>
        /// Header for XilogPlus programs
        /// </summary>
        [Description("В разных версиях ЧПУ заголовки программы немного отличаются")]
        [DisplayName("Заголовок XilogPlus")]
        [Category("ЧПУ")]
        public virtual string XilogHeader { get; set; }
        /// <summary>
        /// Heders for WoodWop details
        /// </summary>
        [DisplayName("Параметры детали")]
        [Category("Параметры WoodWOP")]
        [PropertyGridEditor(TemplateKey = "DetParamTemplate")]
        [Description("Настроить параметрическое описание детали")]
        public virtual String[] WoodWopPars { get; set; } =
            {EmbeddedStrings.LookupString(1733596820),
            EmbeddedStrings.LookupString(1733611571),
            EmbeddedStrings.LookupString(1733596697)};
        /// <summary>
        /// отрисовывать кромки в файл
        /// </summary>
        [Description("Формировать графические комментарии при экспорте")]
        [DisplayName("Выводить кромки в файл")]
        [Category("Параметры WoodWOP")]
        public virtual bool ShowEdges { get; set; }
        /// <summary>
        /// компонент цанга используется при устновке угловым краном или лентопротяжкой
        /// </summary>
        [DisplayName("Компонент 'Цанга'")]
        [Category("Параметры WoodWOP")]
        [Description("Вставить в код компонент 'Цанга'")]
        public virtual bool CangaComp { get; set; }
        /// <summary>
        /// Flag specifies the calculation algorithm for the used groove
        /// </summary>
        [Category("Параметры FELDER")]
        [DisplayName("Параметры паза")]
        [Description("Выбрать второй тип паза")]
        public virtual bool FelderGroove { get; set; }
        /// <summary>
        /// Flag specifies the calculation algorithm for the used KDT groove
        /// </summary>
        [Category("Параметры KDT")]
        [DisplayName("Параметры паза")]
        [Description("Выбрать тип паза KDT")]
        public virtual bool KdtGroove { get; set; }
        /// <summary>
        /// сохранить параметры
        /// </summary>
        [Browsable(false)]
        public void Save()
        {
            // The skip flag is tested before any work, so a skipped save also leaves the edge
            // colour names untouched.
            if (_skipSave)
            {
                _skipSave = false;
                return;
            }

            //передаем имя цвета в xml и избегаем проблем сериализации
            EdgeList?.ForEach(t => t.ColorName = t.Color.Name);

            // The settings are copied into a fresh plain Parameter before writing. An
            // XmlSerializer built for typeof(Parameter) rejects instances of derived types, such
            // as a DevExpress POCO proxy. A plain instance also runs no On...Changed handlers
            // while its properties are assigned, so rules like the groove flag exclusions cannot
            // alter values during the copy. Reference-type members are assigned, not cloned, so
            // the copy shares the same lists.
            var copy = new Parameter();
            foreach (var member in _accessor.GetMembers())
                _accessor[copy, member.Name] = _accessor[this, member.Name];

            // The settings file is overwritten completely on each save (append is false) and
            // written as UTF-8.
            using (var sw = new StreamWriter(EmbeddedStrings.LookupString(1733599516), false, Encoding.UTF8))
            using (var writer = new XmlTextWriter(sw))
            {
                // Indented output with four-space steps keeps the XML file readable and editable
                // by hand; it does not affect reading it back.
                writer.Formatting = System.Xml.Formatting.Indented;
                writer.Indentation = 4;

                // The copy is serialized, never this instance, for the reasons given where the
                // copy is built.
                _serializer.Serialize(writer, copy);
            }
        }



        /// <summary>
        /// Reads the file that Save writes into this instance; without the file the defaults stay.
        /// </summary>
        [Browsable(false)]
        public void Load()
        {
            var fileName = EmbeddedStrings.LookupString(1733599516);
            if (!File.Exists(fileName))
                return;

            Parameter loaded;
            using (var reader = new StreamReader(fileName, Encoding.UTF8))
                loaded = (Parameter)_serializer.Deserialize(reader);
            foreach (var member in _accessor.GetMembers())
                _accessor[this, member.Name] = _accessor[loaded, member.Name];

            // Colours travel in the file by name only.
            EdgeList?.ForEach(t => t.Color = Color.FromName(t.ColorName));
            _skipSave = true;
        }

        /// <summary>
        /// Edits the CNC file-name pattern in a dialog; OK keeps and saves it.
        /// </summary>
        [Browsable(false)]
        public void EditFileNameRules()
        {
            var vm = (EditFileNameRulesVM)Bootstrapper.GetInstance(typeof(EditFileNameRulesVM));
            vm.CncFileName = FileNameRules ?? string.Empty;
            if (WindowService.ShowDialog(nameof(EditFileNameRulesView), vm, "Название файла ЧПУ") != System.Windows.MessageBoxResult.OK)
                return;
            FileNameRules = vm.CncFileName;
            Save();
        }

        /// <summary>
        /// Edits the hole replacement rules of the open project in a dialog; OK applies them.
        /// </summary>
        [Browsable(false)]
        public void HoleReplacementRules()
        {
            var vm = (HoleReplacementRulesVM)Bootstrapper.GetInstance(typeof(HoleReplacementRulesVM));
            vm.Rules = HoleReplacment?.ToList() ?? new List<string>();
            vm.ReadHoles();
            if (WindowService.ShowDialog(nameof(HoleReplacementRulesView), vm, "Замена отверстий") == System.Windows.MessageBoxResult.OK)
                vm.ApplyRules();
        }

        /// <summary>
        /// Contour auto-routing always brings edge subtraction with it. The reverse does not hold:
        /// clearing AutoRoute does not clear EdgeOffset.
        /// </summary>
        protected void OnAutoRouteChanged()
        {
            if (AutoRoute)
            {
                EdgeOffset = true;
            }
        }

        /// <summary>
        /// Keeps the groove on only one of the top and bottom edges. Setting the other flag to
        /// false re-enters its handler, which does nothing for false, so there is no loop.
        /// </summary>
        protected void OnGrooveOnTopEdgeChanged()
        {
            if (GrooveOnTopEdge)
            {
                GrooveOnBottomEdge = false;
            }
        }

        /// <summary>
        /// Mirror of OnGrooveOnTopEdgeChanged: a bottom-edge groove clears the top-edge choice,
        /// while clearing this flag leaves the top flag alone.
        /// </summary>
        protected void OnGrooveOnBottomEdgeChanged()
        {
            if (GrooveOnBottomEdge)
            {
                GrooveOnTopEdge = false;
            }
        }

        /// <summary>
        /// Keeps the FELDER and KDT groove flags from both staying on. The other flag is cleared
        /// when this one is switched on; clearing this flag leaves the other alone.
        /// </summary>
        protected void OnFelderGrooveChanged()
        {
            if (FelderGroove)
            {
                KdtGroove = false;
            }
        }

        /// <summary>
        /// Counterpart of OnFelderGrooveChanged: a KDT groove clears the FELDER choice.
        /// </summary>
        protected void OnKdtGrooveChanged()
        {
            if (KdtGroove)
            {
                FelderGroove = false;
            }
        }
    }
}
