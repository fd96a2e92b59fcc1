/*
 * Holds fixed lookup tables: flag types and two sets of point display options. Each flag type
 * names one drawing check and carries an integer id, a group (Category) and three behaviour
 * switches. The point display styles and point label styles are simple name/value pairs. Each
 * class keeps its entries in a private static list built once, on first use of the class. Its
 * static methods search that list in order or copy it into a DataTable through reflection. Lookups
 * return -1 or null when nothing matches, and the enum of sample ids lets code reach a group's
 * Category by fetching the flag with that id.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Data;

namespace CyroRio.Classes
{
    /// <summary>
    /// One check rule: a display name, an integer id in Value, the group it belongs to, and whether
    /// its issue can be fixed, fixed for every object at once, or turned off. All setters are
    /// private, so entries never change after the static list is built.
    /// </summary>
    public class MyFlagTypes
    {
        /// <summary>
        /// One flag of each check group, used to find that group's Category.
        /// </summary>
        public enum FlagTypeIDs
        {
            /// <summary>
            /// Every id here matches an entry in possibleChoices, and each one falls in a different
            /// Category. For example, GetItemByValue((int)FlagTypeIDs.ft_layer_not_in_standard)
            /// returns the entry with id 77, and its Category names the layer group. Changing an id
            /// here without changing the list makes that lookup return null.
            /// </summary>
            ft_layer_not_in_standard = 77,
            ft_feature_not_in_standard = 1,
            ft_block_with_name_of_category = 17,
            ft_height_point_wrong_format = 23,
            ft_height_with_building = 73,
            ft_ownership_bounadry_not_in_standard = 7,
            ft_contour_wrong_format = 25,
            ft_contour_with_intersection_or_overshoot = 54,
            ft_station_label_wrong_layer = 35,
            ft_station_has_height_label = 71,
            ft_sheet_number_wrong_format = 69
        }

        /// <summary>
        /// Master table of flags, written group by group. Ids are not in numeric order (64 comes
        /// after 66), so nothing may rely on a flag's position in the list matching its Value. The
        /// three booleans after the category go to fixable, allfixable and removable in that order,
        /// and in every entry where allfixable is true, fixable is true as well.
        /// </summary>
        private static readonly List<MyFlagTypes> possibleChoices = new List<MyFlagTypes>
            {
                new MyFlagTypes("عدم انطباق رنگ لایه با استاندارد" , 0 , "کنترل لایه ها با استاندارد" , true , true , false) ,
                new MyFlagTypes("عدم انطباق ضخامت خط لایه با استاندارد" , 2 , "کنترل لایه ها با استاندارد" , true , true , false) ,
                new MyFlagTypes("عدم انطباق نوع خط لایه با استاندارد" , 3 , "کنترل لایه ها با استاندارد" , true , true , false) ,
                new MyFlagTypes("عدم وجود لایه در استاندارد" , 77 , "کنترل لایه ها با استاندارد" , false , false , false) ,

                new MyFlagTypes("عدم انطباق لایه عارضه با استاندارد" , 1 , "کنترل عمومی عوارض" , false , false , true) ,
                new MyFlagTypes("عدم انطباق رنگ عارضه با استاندارد" , 4 , "کنترل عمومی عوارض" , true , true , true) ,
                new MyFlagTypes("عدم انطباق ضخامت خط عارضه با استاندارد" , 5 , "کنترل عمومی عوارض" , true , true , true) ,
                new MyFlagTypes("عدم انطباق نوع خط عارضه با استاندارد" , 6 , "کنترل عمومی عوارض" , true , true , true) ,
                new MyFlagTypes("عدم انطباق مقیاس نوع خط عارضه با مقیاس انتخابی" , 16 , "کنترل عمومی عوارض" , true , true , true) ,
                new MyFlagTypes("عدم انطباق مقیاس هاشور با مقیاس انتخابی" , 79 , "کنترل عمومی عوارض" , true , true , true) ,
                new MyFlagTypes("عدم شناسایی نوع هاشور در استاندارد" , 80 , "کنترل عمومی عوارض" , false , false , true) ,

                new MyFlagTypes("عدم انطباق نام نماد با استاندارد" , 17 , "کنترل نمادها" , false , false , true) ,
                new MyFlagTypes("عدم انطباق مقیاس نماد با مقیاس انتخابی" , 18 , "کنترل نمادها" , true , true , true) ,
                new MyFlagTypes("عدم انطباق مرکز هندسی نماد بر نقطه اتصال" , 37 , "کنترل نمادها" , false , false , true) ,
                new MyFlagTypes("عدم انطباق لایه نماد با استاندارد" , 81 , "کنترل نمادها" , true , true , true) ,

                new MyFlagTypes("عارضه غیر مجاز در لایه متن نقاط ارتفاعی" , 19 , "کنترل نقاط ارتفاعی" , false , false , true) ,
                new MyFlagTypes("عارضه غیر مجاز در لایه نقاط ارتفاعی" , 20 , "کنترل نقاط ارتفاعی" , false , false , true) ,
                new MyFlagTypes("خاموش یا فریز بودن لایه نقاط ارتفاعی" , 21 , "کنترل نقاط ارتفاعی" , true , false , false) ,
                new MyFlagTypes("خاموش یا فریز بودن لایه متن نقاط ارتفاعی" , 22 , "کنترل نقاط ارتفاعی" , true , false , false) ,
                new MyFlagTypes("خطا در فرمت متن نقطه ارتفاعی" , 23 , "کنترل نقاط ارتفاعی" , false , false , true) ,
                new MyFlagTypes("عدم انطباق ممیز در متن و نقطه ارتفاعی" , 24 , "کنترل نقاط ارتفاعی" , false , false , true) ,
                new MyFlagTypes("عدم وجود لایه نقاط ارتفاعی" , 49 , "کنترل نقاط ارتفاعی" , true , false , false) ,
                new MyFlagTypes("عدم وجود لایه متن نقاط ارتفاعی" , 50 , "کنترل نقاط ارتفاعی" , true , false , false) ,
                new MyFlagTypes("عدم وجود متن نقطه ارتفاعی" , 51 , "کنترل نقاط ارتفاعی" , false , false , false) ,
                new MyFlagTypes("عدم وجود نقطه ارتفاعی" , 52 , "کنترل نقاط ارتفاعی" , false , false , false) ,
                new MyFlagTypes("عدم سازگاری ارتفاع و متن نقطه ارتفاعی" , 53 , "کنترل نقاط ارتفاعی" , false , false , true) ,

                new MyFlagTypes("عدم وجود نقاط ارتفاعی کافی در گوشه های عارضه ساختمانی" , 73 , "کنترل کفایت نقاط ارتفاعی" , false , false , true) ,
                new MyFlagTypes("عدم وجود نقطه ارتفاعی در مرکز نماد" , 74 , "کنترل کفایت نقاط ارتفاعی" , false , false , true) ,

                new MyFlagTypes("عدم وجود لایه حد مالکیت" , 7 , "کنترل کاداستر" , true , false , true) ,
                new MyFlagTypes("عدم وجود لایه کد شناسایی" , 78 , "کنترل کاداستر" , true , false , true) ,
                new MyFlagTypes("عارضه غیر مجاز در لایه حد مالکیت" , 8 , "کنترل کاداستر" , false , false , true) ,
                new MyFlagTypes("پلیگون باز در لایه حد مالکیت" , 9 , "کنترل کاداستر" , false , false , true) ,
                new MyFlagTypes("عدم وجود کد شناسایی در پلیگون بسته لایه حد مالکیت" , 10 , "کنترل کاداستر" , false , false , true) ,
                new MyFlagTypes("وجود بیش از یک کد شناسایی در پلیگون بسته لایه حد مالکیت" , 11 , "کنترل کاداستر" , false , false , true) ,
                new MyFlagTypes("خطا در تعداد کاراکترهای کد شناسایی در پلیگون بسته لایه حد مالکیت" , 12 , "کنترل کاداستر" , false , false , true) ,
                new MyFlagTypes("زون UTM خطا در کد شناسایی در پلیگون بسته لایه حد مالکیت" , 13 , "کنترل کاداستر" , false , false , true) ,
                new MyFlagTypes("خطا در مختصات کد شناسایی در پلیگون بسته لایه حد مالکیت" , 14 , "کنترل کاداستر" , false , false , true) ,
                new MyFlagTypes("وجود عارضه غیر مجاز در لایه کد شناسایی ملک" , 15 , "کنترل کاداستر" , false , false , true) ,
 
                new MyFlagTypes("وجود عارضه غیر مجاز در لایه منحنی میزان اصلی یا فرعی" , 25 , "کنترل اولیه منحنی های میزان" , false , false , true) ,
                new MyFlagTypes("وجود ارتفاع صفر برای منحنی میزان" , 27 , "کنترل اولیه منحنی های میزان" , false , false , false) ,
                new MyFlagTypes("عدم وجود برچسب ارتفاع منحنی میزان اصلی" , 28 , "کنترل اولیه منحنی های میزان" , false , false , false) ,
                new MyFlagTypes("خطا در جهت برچسب ارتفاع منحنی میزان اصلی" , 29 , "کنترل اولیه منحنی های میزان" , true , true , false) ,
                new MyFlagTypes("خطا در مقدار برچسب ارتفاع منحنی میزان اصلی" , 30 , "کنترل اولیه منحنی های میزان" , true , true , false) ,
                new MyFlagTypes("خاموش یا فریز بودن لایه منحنی میزان اصلی" , 31 , "کنترل اولیه منحنی های میزان" , true , false , false) ,
                new MyFlagTypes("خاموش یا فریز بودن لایه برچسب ارتفاع منحنی میزان اصلی" , 32 , "کنترل اولیه منحنی های میزان" , true , false , false) ,
                new MyFlagTypes("خاموش یا فریز بودن لایه منحنی میزان فرعی" , 33 , "کنترل اولیه منحنی های میزان" , true , false , false) ,
                new MyFlagTypes("وجود عارضه غیر مجاز در لایه برچسب منحنی میزان اصلی" , 34 , "کنترل اولیه منحنی های میزان" , false , false , true) ,
                new MyFlagTypes("عدم وجود لایه منحنی میزان اصلی" , 43 , "کنترل اولیه منحنی های میزان" , true , false , false) ,
                new MyFlagTypes("عدم وجود لایه برچسب منحنی میزان اصلی" , 44 , "کنترل اولیه منحنی های میزان" , true , false , false) ,
                new MyFlagTypes("عدم وجود لایه منحنی میزان فرعی" , 45 , "کنترل اولیه منحنی های میزان" , true , false , false) ,
                new MyFlagTypes("عدم وجود منحنی میزان اصلی" , 47 , "کنترل اولیه منحنی های میزان" , false , false , false) ,
                new MyFlagTypes("عدم وجود منحنی میزان فرعی" , 48 , "کنترل اولیه منحنی های میزان" , false , false , false) ,

                new MyFlagTypes("تقاطع دو منحنی میزان" , 54 , "کنترل تقاطع منحنی های میزان" ,  false , false , false) ,
                new MyFlagTypes("تقاطع منحنی میزان با آبریز در بیش از یک نقطه" , 75 , "کنترل تقاطع منحنی های میزان" ,  false , false , false) ,
                new MyFlagTypes("تقاطع منحنی میزان با عارضه راه، خاکریز، ترانشه و ..." , 76 , "کنترل تقاطع منحنی های میزان" ,  false , false , false) ,

                new MyFlagTypes("درج ارتفاع صفر برای نماد ایستگاه" ,35 , "کنترل اولیه ایستگاهها" , false , false , false) ,
                new MyFlagTypes("عدم انطباق مختصات ایستگاه با لیست مختصات" ,36 , "کنترل اولیه ایستگاهها" , true , false , false) ,
                new MyFlagTypes("عدم انطباق نام ایستگاه با لیست مختصات" ,38, "کنترل اولیه ایستگاهها" , false , false , false) ,
                new MyFlagTypes("عدم شناسایی نماد ایستگاه در مختصات مورد نظر" ,39 , "کنترل اولیه ایستگاهها" , false , false , false) ,
                new MyFlagTypes("عدم انطباق ارتفاع ایستگاه با لیست مختصات" ,40 , "کنترل اولیه ایستگاهها" , true , false , false) ,
                new MyFlagTypes("عدم درج ارتفاع ایستگاه در نقشه" ,41 , "کنترل اولیه ایستگاهها" , false , false , false) ,
                new MyFlagTypes("خطا در ارتفاع ایستگاه مندرج در نقشه" ,42 , "کنترل اولیه ایستگاهها" , false , false , false) ,
                new MyFlagTypes("عدم وجود ایستگاه در نقشه" ,55 , "کنترل اولیه ایستگاهها" , false , false , false) ,

                new MyFlagTypes("عدم وجود منحنی میزان در مجاورت ایستگاه" ,71 , "کنترل ایستگاهها با منحنی های میزان" , false , false , false) ,
                new MyFlagTypes("اختلاف ارتفاع ایستگاه با منحنی های میزان مجاور" ,72 , "کنترل ایستگاهها با منحنی های میزان" , false , false , false) ,

                new MyFlagTypes("عدم وجود لایه کادر شیت" , 56 , "کنترل حد کار و شیت بندی" , false , false , false) ,
                new MyFlagTypes("عدم وجود لایه نام شیت" , 57 , "کنترل حد کار و شیت بندی" , false , false , false) ,
                new MyFlagTypes("عارضه غیر مجاز در لایه کادر شیت" , 58 , "کنترل حد کار و شیت بندی" , false , false , true) ,
                new MyFlagTypes("عارضه غیر مجاز در لایه نام شیت" , 59 , "کنترل حد کار و شیت بندی" , false , false , true) ,
                new MyFlagTypes("عدم وجود لایه حد پروژه" , 60 , "کنترل حد کار و شیت بندی" , false , false , false) ,

                new MyFlagTypes("خاموش یا فریز بودن لایه کادر شیت" , 61 , "کنترل حد کار و شیت بندی" , true , false , false) ,
                new MyFlagTypes("خاموش یا فریز بودن لایه نام شیت" , 62 , "کنترل حد کار و شیت بندی" , true , false , false) ,
                new MyFlagTypes("خاموش یا فریز بودن لایه حد پروژه" , 63 , "کنترل حد کار و شیت بندی" , true , false , false) ,
                new MyFlagTypes("عارضه غیر مجاز در لایه حد پروژه" ,65 , "کنترل حد کار و شیت بندی" , false , false , true) ,
                new MyFlagTypes("پلیگون باز در لایه حد پروژه" , 66 , "کنترل حد کار و شیت بندی" , false , false , true) ,
                new MyFlagTypes("ابعاد غیر استاندارد کادر شیت" , 64 , "کنترل حد کار و شیت بندی" , false , false , true) ,
                new MyFlagTypes("عدم وجود نام شیت در کادر شیت" , 67 , "کنترل حد کار و شیت بندی" , false , false , false) ,
                new MyFlagTypes("وجود بیش از یک نام شیت در کادر شیت" , 68 , "کنترل حد کار و شیت بندی" , false , false , false) ,
                new MyFlagTypes("خطا در فرمت استاندارد نام شیت" , 69 , "کنترل حد کار و شیت بندی" , false , false , true) ,
                new MyFlagTypes("خطا در مختصات گوشه شیت" , 70 , "کنترل حد کار و شیت بندی" , false , false , true) 
            };


        /// <summary>
        /// Shown to users and used as the key by GetValue and GetItemByName. If two entries shared
        /// a name, the later one could never be found by name.
        /// </summary>
        public string Name { get; private set; }
        /// <summary>
        /// Key for GetItemByValue and the FlagTypeIDs enum. Lookups stop at the first match, so ids
        /// must stay unique across the list.
        /// </summary>
        public int Value { get; private set; }
        /// <summary>
        /// Group title, repeated word for word on each flag of the same check.
        /// </summary>
        public string Category { get; private set; }
        public bool Fixable { get; private set; } //issue can be fixed
        public bool AllFixable { get; private set; } //issue can be fixed for all objects
        public bool Removable { get; private set; } //issue can be turned off

        /// <summary>
        /// Stores the arguments unchanged. Nothing checks for null names or duplicate ids, so the
        /// rules above depend only on the entries written into possibleChoices.
        /// </summary>
        public MyFlagTypes(string name, int value, string category, bool fixable, bool allfixable, bool removable)
        {
            Name = name;
            Value = value;
            Category = category;
            Fixable = fixable;
            AllFixable = allfixable;
            Removable = removable;
        }

        /// <summary>
        /// Returns the shared static list itself, not a copy. readonly protects only the field, so
        /// a caller that adds, removes or reorders items changes what every later lookup and
        /// ToDatatale see.
        /// </summary>
        public static List<MyFlagTypes> GetValues()
        {
            return possibleChoices;
        }

        /// <summary>
        /// Maps a display name to its id by scanning the list in order. The comparison is ordinal
        /// and case-sensitive, so the name must match exactly, spacing included. A null name
        /// matches nothing, because Equals(null) on a stored name returns false.
        /// </summary>
        public static int GetValue(string name)
        {
            // -1 marks a miss, and no entry uses it. 0 is a real id (the first layer entry), so
            // callers must test for -1, not for zero.
            int value = -1;

            foreach (MyFlagTypes item in MyFlagTypes.GetValues())
            {
                // break keeps the first match, so with duplicate names the earlier entry wins.
                if (item.Name.Equals(name))
                {
                    value = item.Value;
                    break;
                }
            }

            return value;
        }

        /// <summary>
        /// Returns the entry whose Value equals value; for example, 77 gives the layer entry. An id
        /// with no entry, such as -1 or 26, returns null, so callers must check before reading
        /// Category or the switches.
        /// </summary>
        public static MyFlagTypes GetItemByValue(int value)
        {
            MyFlagTypes item = null;

            foreach (MyFlagTypes flagtype in MyFlagTypes.GetValues())
            {
                if (flagtype.Value.Equals(value))
                {
                    item = flagtype;
                    break;
                }
            }

            return item;
        }
        /// <summary>
        /// Same scan as GetValue, but it returns the whole entry, or null when no name matches
        /// exactly.
        /// </summary>
        public static MyFlagTypes GetItemByName(string name)
        {
            MyFlagTypes item = null;

            foreach (MyFlagTypes flagtype in MyFlagTypes.GetValues())
            {
                if (flagtype.Name.Equals(name))
                {
                    item = flagtype;
                    break;
                }
            }

            return item;
        }

        /// <summary>
        /// Builds a DataTable with one column per public instance property and one row per list
        /// entry, in list order. GetProperties does not promise declaration order, so consumers
        /// should read columns by name rather than by index.
        /// </summary>
        public static DataTable ToDatatale()
        {
            List<MyFlagTypes> data = possibleChoices;
            // typeof(MyFlagTypes).Name is the plain class name, used as the table name.
            DataTable table = new DataTable(typeof(MyFlagTypes).Name);

            //Get all the properties
            PropertyInfo[] props = typeof(MyFlagTypes).GetProperties(BindingFlags.Public | BindingFlags.Instance);
            // The same props array drives both the columns and the row values below. That keeps
            // each value under its own column, whatever order reflection returns.
            foreach (PropertyInfo prop in props)
            {
                //Setting column names as Property names
                DataColumn col = new DataColumn(prop.Name);
                // Type names are lowercased here, so Int32 is matched as "int32".
                switch (prop.PropertyType.Name.ToLower())
                {
                    case "string":
                        col.DataType = typeof(string);
                        break;
                    case "int32":
                    case "int16":
                        col.DataType = typeof(int);
                        break;
                    // The Boolean properties Fixable, AllFixable and Removable fall through to
                    // this branch. Their columns are therefore typed string, not bool.
                    default:
                        col.DataType = typeof(string);
                        break;
                }

                table.Columns.Add(col);
            }
            foreach (MyFlagTypes item in data)
            {
                // One slot per property, filled in props order, so Rows.Add puts each value under
                // the matching column.
                var values = new object[props.Length];
                for (var i = 0; i < props.Length; i++)
                {
                    //inserting property values to datatable rows
                    values[i] = props[i].GetValue(item, null);
                }
                // Value lands in the int column as a number; for example, 77 stays 77.
                table.Rows.Add(values);
            }
            return table;
        }
    }
    /// <summary>
    /// Point display styles as name/value pairs with ids 0 to 9 in list order. For example,
    /// GetValue("Circled Cross") returns 5.
    /// </summary>
    public class MyPointStyles
    {
        private static readonly List<MyPointStyles> possibleChoices = new List<MyPointStyles>
        {
            new MyPointStyles("None", 0),
            new MyPointStyles("Node", 1),
            new MyPointStyles("Cross", 2),
            new MyPointStyles("Plus", 3),
            new MyPointStyles("Circled Node", 4),
            new MyPointStyles("Circled Cross", 5),
            new MyPointStyles("Circled Plus", 6),
            new MyPointStyles("Squared Node", 7),
            new MyPointStyles("Squared Cross", 8),
            new MyPointStyles("Squared Plus", 9)
        };

        public string Name { get; private set; }
        public int Value { get; private set; }

        public MyPointStyles(string name, int value)
        {
            Name = name;
            Value = value;
        }

        /// <summary>
        /// Returns the shared list itself, so changes made through it affect every later GetValue
        /// and ToDatatale call.
        /// </summary>
        public static List<MyPointStyles> GetValues()
        {
            return possibleChoices;
        }

        /// <summary>
        /// Ordinal, case-sensitive scan. "circled cross", any unknown name, or null returns -1,
        /// which no entry uses, while "None" returns the real id 0.
        /// </summary>
        public static int GetValue(string name)
        {
            int value = -1;

            foreach (MyPointStyles item in MyPointStyles.GetValues())
            {
                if (item.Name.Equals(name))
                {
                    value = item.Value;
                    break;
                }
            }

            return value;
        }

        /// <summary>
        /// Uses the same reflection copy as MyFlagTypes, but columns are added by name only. Every
        /// column, Value included, is therefore typed string, and consumers that need a number must
        /// convert it.
        /// </summary>
        public static DataTable ToDatatale()
        {
            List<MyPointStyles> data = possibleChoices;
            DataTable table = new DataTable(typeof(MyPointStyles).Name);

            //Get all the properties
            PropertyInfo[] props = typeof(MyPointStyles).GetProperties(BindingFlags.Public | BindingFlags.Instance);
            // Columns.Add(string) creates a string column. The same props array fills the rows, so
            // the values line up with their columns.
            foreach (PropertyInfo prop in props)
            {
                //Setting column names as Property names
                table.Columns.Add(prop.Name);
            }
            foreach (MyPointStyles item in data)
            {
                var values = new object[props.Length];
                for (var i = 0; i < props.Length; i++)
                {
                    //inserting property values to datatable rows
                    values[i] = props[i].GetValue(item, null);
                }
                table.Rows.Add(values);
            }
            return table;
        }
    }
    /// <summary>
    /// Point label styles with ids 0 to 6; for example, "Description &amp; Elevation" maps to 6. It
    /// is built and queried the same way as MyPointStyles.
    /// </summary>
    public class MyPointLabelStyles
    {

        /// <summary>
        /// Names contain spaces, parentheses and an ampersand, and GetValue needs them character
        /// for character. "Elevation Only (Level)" gives 3, but "Elevation Only" gives 2.
        /// </summary>
        private static readonly List<MyPointLabelStyles> possibleChoices = new List<MyPointLabelStyles>
        {
            new MyPointLabelStyles("None", 0),
            new MyPointLabelStyles("Description Only", 1),
            new MyPointLabelStyles("Elevation Only", 2),
            new MyPointLabelStyles("Elevation Only (Level)", 3),
            new MyPointLabelStyles("Number Only", 4),
            new MyPointLabelStyles("Name Only", 5),
            new MyPointLabelStyles("Description & Elevation", 6)
        };

        public string Name { get; private set; }
        public int Value { get; private set; }

        public MyPointLabelStyles(string name, int value)
        {
            Name = name;
            Value = value;
        }

        public static List<MyPointLabelStyles> GetValues()
        {
            return possibleChoices;
        }

        /// <summary>
        /// Returns the id of the first exact, case-sensitive match, or -1 when there is none, null
        /// included.
        /// </summary>
        public static int GetValue(string name)
        {
            int value = -1;

            foreach (MyPointLabelStyles item in MyPointLabelStyles.GetValues())
            {
                if (item.Name.Equals(name))
                {
                    value = item.Value;
                    break;
                }
            }

            return value;
        }

        /// <summary>
        /// Copies the list into a DataTable named MyPointLabelStyles. Every column is string typed,
        /// so Value comes back as text.
        /// </summary>
        public static DataTable ToDatatale()
        {
            List<MyPointLabelStyles> data = possibleChoices;
            DataTable table = new DataTable(typeof(MyPointLabelStyles).Name);

            //Get all the properties
            PropertyInfo[] props = typeof(MyPointLabelStyles).GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (PropertyInfo prop in props)
            {
                //Setting column names as Property names
                table.Columns.Add(prop.Name);
            }
            foreach (MyPointLabelStyles item in data)
            {
                var values = new object[props.Length];
                for (var i = 0; i < props.Length; i++)
                {
                    //inserting property values to datatable rows
                    values[i] = props[i].GetValue(item, null);
                }
                table.Rows.Add(values);
            }
            return table;
        }
    }

}
