/*
 * Writes a fixed catalogue of numbered user messages, each with a local-language text and an
 * English text, through one MessageDAO. UpdateMessages creates the DAO, then runs one block per
 * message number. Each block builds a new MessageVO, passes its number to the DAO's isNumerExist,
 * and calls PersistAsync with the whole object only when that check resolves true. Every DAO call
 * is awaited before the next starts, so the DAO only ever handles one call at a time. A block
 * whose check resolves false writes nothing. An exception from either call ends the method, and
 * the blocks after it do not run.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Business.Commons
{
    /// <summary>
    /// Has no fields, and its one method makes its own DAO on each call, so two calls share no
    /// state through this class.
    /// </summary>
    public class MessageBE
    {


        /// <summary>
        /// The returned Task completes after the block for number 129 finishes. Because the method
        /// is async, an exception from a DAO call is stored in that Task, and a caller only sees it
        /// by awaiting the Task.
        /// </summary>
        public async Task UpdateMessages()
        {

            // This single DAO instance serves every check and every persist in the method. The
            // calls never overlap on it, because each one is awaited in turn.
            Data.DAO.Commons.MessageDAO dao = new Data.DAO.Commons.MessageDAO();
            // This first instance is never read or persisted, because the first block assigns a
            // new object to msg before using it.
            Data.VO.Commons.MessageVO msg = new Data.VO.Commons.MessageVO();


            // Each block assigns a fresh object to msg, so setting the next block's fields can
            // never change an object already handed to PersistAsync. Only Number, LocalName and
            // EnglishName are set on it here.
            msg = new Data.VO.Commons.MessageVO();
            // Number is the only value passed to isNumerExist, so changing either text never
            // changes which branch a block takes.
            msg.Number = 1;
            msg.LocalName = "هذا الكود موجود سلفا, أدخل كود اخر";
            msg.EnglishName = "this code is exist, please type another one";
            if (await dao.isNumerExist(msg.Number))
            {
                // Awaited, so the check for number 2 starts only after this write has finished. No
                // block uses a value produced by another block; the blocks share only the dao.
                await dao.PersistAsync(msg);
            }

            // Number 2 covers a duplicate name. Number 1 covers a duplicate code, and number 9 a
            // duplicate number, so each kind of clash has its own number.
            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 2;
            msg.LocalName = "هذا الاسم موجود، يرجى كتابة اسم آخر";
            msg.EnglishName = "this Name is exist, please type another one";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }

            // Numbers rise in the order the blocks run, so the DAO receives the checks in
            // ascending order, apart from the numbers this method skips further down.
            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 3;
            msg.LocalName = "لا يمكن حذف هذا النوع من الحساب";
            msg.EnglishName = "This Account kind can not be deleted";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }

            // Numbers 3 and 4 both refuse to delete an account. Number 3 is worded for the account
            // kind and number 4 for an account that has movements.
            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 4;
            msg.LocalName = "يوجد حركات حسابية على الحساب, لا يمكن حذفه";
            msg.EnglishName = "This Account Has movements can NOT be deleted";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }

            // Number 5 protects a default entry from deletion. Number 38 is the related message
            // asking for a default property to be defined for a form.
            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 5;
            msg.LocalName = "لا يمكن حذف هذا النوع الافتراضي";
            msg.EnglishName = "you can NOT delete the Default Property";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            // Number 6 is the general "has dependencies" refusal. Number 68 is the item-specific
            // version, which names movements, invoices and orders.
            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 6;
            msg.LocalName = "لا يمكن حذف هذا الملف للانه له ارتباطات مع ملفات أخرى";
            msg.EnglishName = "have have dependencies. It can NOT be deleted";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            // Numbers 7 and 8 are the success texts for unposting and posting a voucher. Number 23
            // is the matching error text for a failed unpost.
            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 7;
            msg.LocalName = "تم فك ترحيل السند بنجاح";
            msg.EnglishName = "Voucher has been Unpost";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 8;
            msg.LocalName = "تم ترحيل السند بنجاح";
            msg.EnglishName = "Voucher has been Post";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            // Number 9 is the "number already exists" text, separate from number 1 for codes and
            // number 53 for employee IDs.
            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 9;
            msg.LocalName = "هذا الرقم موجود سلفا, أدخل رقم اخر";
            msg.EnglishName = "this Number is exist, please type another one";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 10;
            msg.LocalName = "يرجى تحديد حساب التكلفة او المخزون";
            // The English text contains a \n escape, so the stored value holds a real line break.
            // The local text has none, so the two languages may display on a different number of
            // lines.
            msg.EnglishName = "The Cost or Stock account IS NOT selected \n Please select them";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }

            // Numbers 11, 12 and 13 all concern unit conversion rates. 11 and 12 are worded around
            // a rate of 1, and 13 around a rate greater than 1. The figures are only wording: this
            // method checks no rate.
            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 11;
            msg.LocalName = "عامل التحويل للوحدة الرئيسية يجب ان يكون 1";
            msg.EnglishName = "The main unit have 1 Conversion Rate only";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 12;
            msg.LocalName = "لكل مادة يجب ان يكون وحدة على الاقل و عامل التحويل يجب ان يساوي 1";
            msg.EnglishName = "One unit must have Conversion Rate = 1 at least";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 13;
            msg.LocalName = "عامل التحويل للوحدة الثانوية يجب ان يكون اكبر من 1";
            msg.EnglishName = "The Conversion Rate of the unit BarCode must be more than 1, Please change the Conversion Rate";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            // Number 14 asks for a customer or an account. Number 20 asks for a customer only, and
            // number 84 for an account only.
            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 14;
            // The local text ends in a trailing space. This method does not trim, so the stored
            // text keeps it.
            msg.LocalName = "يرجى تحديد الزبون او حساب ";
            msg.EnglishName = "Please select a Customer or an Account";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            // Number 15 asks for a user. Number 51 is the employee version and number 76 the
            // representative version of the same "please select" pattern.
            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 15;
            msg.LocalName = "يرجى تحديد المستخدم";
            msg.EnglishName = "Please insert a user";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            // Only the texts are stored; nothing in this method counts main items or limits them
            // to one.
            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 16;
            msg.LocalName = "لا يمكن اظافة اكثر من حركة رئيسي";
            msg.EnglishName = "Only One Main item can be saved by default";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }

            // Number 17 asks for a parent. Number 124 requires the parent to be of Main type, and
            // number 126 forbids an item being its own parent.
            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 17;
            msg.LocalName = "يرجى تحديد الاصل";
            msg.EnglishName = "Please select the Parent";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }

            // Number 18 asks for at least one item. Number 119 is the broader "grid is empty"
            // text.
            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 18;
            msg.LocalName = "يرجى إدخال مادة على الاقل";
            msg.EnglishName = "Please insert an item at least";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }

            // Number 19 asks for the credit account and number 26 for the debit account. The two
            // are separate numbers, not one shared message.
            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 19;
            msg.LocalName = "يرجى إدخال حساب الدائن";
            msg.EnglishName = "Please insert an Account Credit";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 20;
            msg.LocalName = "يرجى تحديد زبون";
            msg.EnglishName = "Please select a Customer";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            // Numbers 21, 22 and 25 are per-row prompts for store, price and unit. Numbers 29 and
            // 33 are the per-row prompts for account and amount.
            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 21;
            msg.LocalName = "يرجى تحديد مستودع لكل سطر";
            msg.EnglishName = "Please select store for each row";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 22;
            msg.LocalName = "يرجى تحديد السعر لكل سطر";
            msg.EnglishName = "Please add Price for each Item";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            // The English text mentions an unpost, which pairs this number with number 7 rather
            // than with number 8.
            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 23;
            msg.LocalName = "حدث خطأ أثناء عملية الترحيل, أعد المحاولة بعد اغلاق النافذة و فتحها من جديد";
            msg.EnglishName = "Error, voucher has not unposted, Please close the form and then try again";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            // Number 24 is worded as out of stock. Number 121 is worded as the requested quantity
            // exceeding the available quantity.
            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 24;
            msg.LocalName = "لا يوجد رصيد لهذه الماده";
            msg.EnglishName = "The Quantity of the Item is out of stock";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 25;
            msg.LocalName = "يرجى تحديد وحدة لكل مادة";
            msg.EnglishName = "Please select Unit for each Item";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 26;
            msg.LocalName = "يرجى إدخال حساب المدين";
            msg.EnglishName = "Please insert an Account Debit";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            // The English text speaks of a report path being set, while number 27's local text has
            // its own wording. Each language column is stored exactly as written.
            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 27;
            msg.LocalName = "مسار الملف غير صحيح";
            msg.EnglishName = "The Report Path can NOT be set";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            // The zero in this text is only wording: this block stores the message and performs no
            // balance check.
            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 28;
            // The local text contains a double space before the equals sign, and it is stored as
            // written.
            msg.LocalName = "يجب أن يكون الفرق بين الحركات الدائنة والمدينة  = 0 صفر";
            msg.EnglishName = "Diffrence Between Debits And Credits must be 0 Zero";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 29;
            msg.LocalName = "الرجاء تحديد حساب لكل صف";
            msg.EnglishName = "Please spesify an Account for every row";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 30;
            msg.LocalName = "يرجى تحديد حساب مقابل للسند";
            msg.EnglishName = "Please spesify the Opposite Account for the voucher";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            // Number 31 is raised for a voucher with no rows. Number 119 is the general "empty
            // grid" form of the same idea.
            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 31;
            msg.LocalName = "لا يوجد أسطر لهذا السند";
            msg.EnglishName = "There is NO rows for this Voucher";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 32;
            msg.LocalName = "يرجى تحديد حساب الخصم السند";
            msg.EnglishName = "Please spesify the Dicount Account for the voucher";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 33;
            msg.LocalName = "يرجى تحديد المبلغ لكل سطر";
            msg.EnglishName = "Please spesify the amount for every row";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            // Number 34 compares the cheques total with the voucher total. Number 64 compares the
            // voucher amount with the invoices total.
            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 34;
            msg.LocalName = "إجمالي مجموع الشيكات اكبر من إجمالي مجموع السند";
            msg.EnglishName = "Cheques Total is more than Voucher total !!!";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            // Numbers 35, 36, 46 and 47 ask for an item classification, group, colour and size,
            // one number each.
            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 35;
            msg.LocalName = "يرجى تحديد صنف للمادة";
            msg.EnglishName = "Please specify a Classification for the item";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 36;
            msg.LocalName = "يرجى تحديد مجموعة للمادة";
            msg.EnglishName = "Please specify a group for the item";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 37;
            msg.LocalName = "يرجى تحديد الاسم";
            msg.EnglishName = "Please specify a Name";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 38;
            msg.LocalName = "يرجى تعريف خصائص افتراضيه لهذا النافذه";
            msg.EnglishName = "Please specify a default property for this form";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            // Numbers 39 to 43 all concern asset depreciation. They cover period length, total
            // exceeding asset value, a fully depreciated asset, descending deletion and a sold or
            // stopped asset.
            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 39;
            msg.LocalName = "يجب أن تكون فترة الاهلاك أكثر من 1 يوم، يرجى اختيار تاريخ آخر";
            msg.EnglishName = "The period of depreciation must be longet than 1 Day, please selection another date";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 40;
            msg.LocalName = "مجموع قيم الاهلاك تجاوزت قيمك الاصل، يرجى اختيار تاريخ آخر";
            // The English text ends with a trailing space, as do those of numbers 41 and 42. These
            // spaces are stored unchanged.
            msg.EnglishName = "the Total amount of deprecation has exxceded the value of the assest, please selection another date ";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 41;
            msg.LocalName = "لقد تم اهلاك الاصل تماما, لا يمكن عمل اي اهلاك اخر";
            msg.EnglishName = "the assest has depreciated completely, you can NOt make any more depreciation ";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            // Number 42 requires descending deletion of depreciations. Number 99 is the general
            // "delete in descending order" text.
            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 42;
            msg.LocalName = "حذف الاهلاكات يجب ان يكون تنازلي, يمكنك حذف أخر اهلاك";
            msg.EnglishName = "You must delete the last depreciation, Delete depreciations must be descending ";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 43;
            msg.LocalName = "لا يمكن عمل أي حركة حسابية على هذا الاصل للانه تم بيعه او إيقافة";
            msg.EnglishName = "You can NOT do any financial trnsations for this asset, becuase it is being Sold or Stopped";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            // The 100 in the text states a limit, but this method only stores the text; no
            // percentage is compared here.
            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 44;
            msg.LocalName = "نسبة الضريبة يجب ان لا تتجاوز المئة";
            msg.EnglishName = "Percentage Tax can NOT be more than 100 %";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            // Number 45 is the demo-version notice. Like every other block, it is written only
            // when its own check resolves true.
            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 45;
            msg.LocalName = "عفوا هذه النسخة تجريبية. يرجى تفعيل هذه النسخة";
            msg.EnglishName = "Sorry this version is a demo, Please activate this version";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }
            
            
            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 46;
            msg.LocalName = "يرجى تحديد لون للمادة";
            msg.EnglishName = "Please select a color for this item";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 47;
            msg.LocalName = "يرجى تحديد حجم للمادة";
            msg.EnglishName = "Please select a size for this item";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            // Number 48 forbids a transfer within the same store. Number 125 is the "item or store
            // already exists" text.
            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 48;
            msg.LocalName = "لا يمكن مناقلة المواد من و الى نفس المستودع";
            msg.EnglishName = "It is NOT allowed to transfer stoch from to the same Store, please select another store";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            // Numbers 49, 50 and 81 concern leases and property units: renewing only after
            // checking out, selecting a unit, and a unit not being available.
            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 49;
            msg.LocalName = "يرجى إنهاء العقد الحالي ثم تجديده";
            msg.EnglishName = "First Check Out the current lease then Renew it Please";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 50;
            msg.LocalName = "يرجى تحديد العقار";
            msg.EnglishName = "Please select the property unit";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 51;
            msg.LocalName = "يرجى تحديد الموظف";
            msg.EnglishName = "Please select a Employee";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 52;
            msg.LocalName = "يرجى تحديد القسم";
            msg.EnglishName = "Please select a Department";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 53;
            msg.LocalName = "رقم الهوية موجود سلفا. يرجى تحديد رقم أخر";
            msg.EnglishName = "Employee ID is exist, Please try another one";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            // Number 54 compares a discount with the net total. Number 55 is the text about the
            // permitted discount limit.
            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 54;
            msg.LocalName = "مبلغ الخصم يجب ان يكون اقل من اجمالي الفانورة";
            msg.EnglishName = "the discount amount can NOT be more than the Net Total";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 55;
            msg.LocalName = "لا تملك الصلاحية لخصم أكبر من";
            // The English text ends in a colon and space, so it reads as an unfinished sentence
            // that expects a value after it. The local text has no trailing colon.
            msg.EnglishName = "Sorry You DO NOT have the right to make discount more than : ";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 56;
            // The local text ends in a trailing space, which is stored unchanged.
            msg.LocalName = "لا يمكن إحتساب الراتب لنفس الموظف مرتين في الشهر ";
            msg.EnglishName = "The same salary can not be calculated twice a month for the same Employee";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            // Numbers 57 and 61 both concern serial-number items: one about quantity matching, the
            // other about accounts being set.
            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 57;
            msg.LocalName = "كمية المادة يجب أن تكون مساوية لكمية الإجمالية من الأرقام التسلسلية";
            msg.EnglishName = "The Item Quantity has to be equal to total Quantity of the Serial numbers";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 58;
            msg.LocalName = "نسبة الاهلاك يجب أن تكون أكبر من صفر";
            msg.EnglishName = "The Percentage Depreciation Annual must be more than zero";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            // Both texts end with a colon and a space, so they read as a prefix that expects a
            // date after them.
            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 59;
            msg.LocalName = "كل الحركات الحسابية مقفولة الى تاريخ : ";
            msg.EnglishName = "All Transaction have been Locked till : ";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            // Number 60 asks for accounts for allocation, number 67 requires the allocation to be
            // deleted first, and number 127 requires allocation percentages to total 100 %.
            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 60;
            msg.LocalName = "يرجى تحديد الحسابات للتوزيع";
            msg.EnglishName = "Please indicate accounts for allocation";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }



            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 61;
            msg.LocalName = "يرجى تحديد الحسابات للمادة من أجل إحتساب قيد الرقم التسلسلي";
            msg.EnglishName = "Please indicate accounts since this item is Serial Number Item";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }

            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 62;
            msg.LocalName = "يمكنك إضافة نوع واحد من هذا التنبيه";
            msg.EnglishName = "You add only onece type of reminder";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }



            // Number 63 allows only one paying account. Numbers 64 and 65 compare amounts against
            // invoice totals and the amount left.
            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 63;
            msg.LocalName = "يجب تحديد حساب واحد فقط لتسديد الفواتير";
            msg.EnglishName = "Only one account must be selected to pay invoices";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 64;
            msg.LocalName = "لا يمكن أن يكون مبلغ السند أكثر من إجمالي الفواتير";
            msg.EnglishName = "the voucher amount can NOT be more than the invoices Total";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 65;
            msg.LocalName = "المبلغ المدفوع هو أكثر من المبلغ المتبقي";
            msg.EnglishName = "the Amount Paid is more than Amount Left";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 66;
            msg.LocalName = "عدد خانات الكود يجب ان يساوي عدد خانات الكود من الاعدادات العامة";
            msg.EnglishName = "Bar code length MUST match General bar code length";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            // The English text adds "(Amortization)" in parentheses. The local text has no such
            // parenthesis, so the two language columns differ here.
            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 67;
            msg.LocalName = "يجب حذف توزيع المصاريف و الايرادات اولا";
            msg.EnglishName = "You have to Delete the allocation (Amortization) first";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }



            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 68;
            // Both texts contain a \n escape, so both stored values hold a line break between the
            // two sentences.
            msg.LocalName = "يحتوي هذا العنصر على تحركات أو فواتير أو أوامر \n يجب عليك حذف الحركات أولاً";
            msg.EnglishName = "This Item Has Movements, Invoices or Orders \n You have to Delete the movements first";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }

            // Number 69 concerns a password that was already used. It is a separate number from
            // the name and code duplicate messages 1 and 2.
            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 69;
            msg.LocalName = "هذا الرقم السري إستخدم من قبل، يرجى كتابة اسم آخر";
            msg.EnglishName = "this Password has been used before, please type another one";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 70;
            // The 10 in the text is only wording; no widths are summed in this method.
            msg.LocalName = "مجموع عرض الشاشات يجب ان يساوي عشرة 10";
            msg.EnglishName = "the total of width controls must be equal to 10";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }
            
            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 71;
            msg.LocalName = "يمكن تعيين العميل مع حساب ذمم مدينة أو ذمم دائنة فقط";
            msg.EnglishName = "the Client can be assigned with Receivable OR Payable account Only";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            // Numbers 72, 73 and 74 concern financial years: clashing years, year start against
            // year end, and only one active year.
            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 72;
            msg.LocalName = "يوجد تداخل في بداية او نهاية السنة المالية مع بقية السنوات المالية";
            msg.EnglishName = "the Financial Year clashes in one of the Financial Years";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 73;
            msg.LocalName = "يجب أن تكون بداية السنة أكبر من نهاية السنة ";
            msg.EnglishName = "the start of Year must be bigger than the  Year end";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 74;
            msg.LocalName = "يجب أن تكون سنة مالية واحدة فقط نشطة";
            msg.EnglishName = "Only one current Year must be active";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            // Number 75 is the invalid email text. This method only stores it and validates no
            // address.
            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 75;
            msg.LocalName = "عنوان البريد الإلكتروني غير صحيح ، الرجاء كتابة عنوان البريد الإلكتروني مرة أخرى";
            msg.EnglishName = "Email Address is incorrect , Please type the email address again";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 76;
            msg.LocalName = "يرجى تحديد مندوب";
            msg.EnglishName = "Representative can not be Null , Please a Representative";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            // Number 77 rejects a zero commission. Number 82 is the general "must be greater than
            // zero" text.
            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 77;
            msg.LocalName = "العمولة لا يمكن أن تكون صفر ، يرجى كتابة المبلغ";
            msg.EnglishName = "Commission can not be Zero, Please type an amount";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 78;
            msg.LocalName = "يرجى كتابة البيان";
            msg.EnglishName = "Please type Note";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 79;
            msg.LocalName = "من تاريخ الحركة يجب ان يكون أصغر الى تاريخ الحركة";
            msg.EnglishName = "From the date of movement must be smaller to the date of movement";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            // Both texts stop at "than" with no value, so the text reads as an unfinished
            // comparison.
            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 80;
            msg.LocalName = "عدد الأيام يجب ألا يكون أكبر من";
            msg.EnglishName = "Number of Days Must Not Be Longer than";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 81;
            msg.LocalName = "الوحدة غير متاحة ، يرجى تحديد وحدة أخرى";
            msg.EnglishName = "The Unit Is Not Available, Please select another property unit";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 82;
            msg.LocalName = "يجب أن يكون هذا الرقم أكبر من الصفر ، يرجى تحديد رقم آخر";
            msg.EnglishName = "this number must be Greater Than Zero, Please select another number";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 83;
            msg.LocalName = "يرجى تحديد النوع";
            msg.EnglishName = "Please select Type";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 84;
            // The local text ends in a trailing space, like number 14's, and it is stored
            // unchanged.
            msg.LocalName = "يرجى تحديد حساب ";
            msg.EnglishName = "Please select an Account";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            // Number 78 asks for a note, number 85 says the note is too long, and number 105 says
            // the note was already captured.
            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 85;
            msg.LocalName = "البيان طويلة جدًا ، يرجى كتابة بيان أقصر";
            msg.EnglishName = "the Note is too Long, Please type a shorter Note";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 86;
            msg.LocalName = "تم استخدام جميع أنوع الصيانة";
            msg.EnglishName = "the Contract has NO more Maintenance Kind Left";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 87;
            msg.LocalName = "يرجى تحديد الحساب الافتراضي";
            msg.EnglishName = "Please define the default account";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            // Numbers 88 to 91 concern attendance: one employee per attendance, clashing times, an
            // entry already captured, and logout first.
            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 88;
            msg.LocalName = "يمكنك تحديد موظف واحد فقط لكل دوام";
            msg.EnglishName = "You can define one Employee ONLY per attendance";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 89;
            msg.LocalName = "يوجد تداخل في وقت الدخول او الخروج مع بقية الأوقات";
            msg.EnglishName = "the TimeIn or TimeOut clashes in one of the other times";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 90;
            msg.LocalName = "تم إدخال الحركة سابقا";
            msg.EnglishName = "the Item has been captured";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 91;
            msg.LocalName = "يرجى تسجيل الخروج اولا";
            msg.EnglishName = "Please capture logout first";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            // Number 92 asks for the amount received, and number 93 reports that a quantity has
            // been sold.
            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 92;
            msg.LocalName = "يرجى كتابة المبلغ المستلم";
            msg.EnglishName = "Please type the Amount Received";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 93;
            msg.LocalName = "تم بيع الكمية";
            msg.EnglishName = "Quantity Has Been Sold";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            // Number 94 asks for an expiry date. Number 102 is the text for an item without the
            // expiry-date feature.
            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 94;
            msg.LocalName = "يرجى إدخال انتهاء الصلاحية";
            msg.EnglishName = "Please indicate Expiry Date";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            // Number 95 is the null-field text. Number 123 is the later "this field is required"
            // text with the same intent.
            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 95;
            msg.LocalName = "يرجى عدم ترك هذا الحقل فارغًا";
            msg.EnglishName = "Please do not leave this Field Null";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 96;
            // Both texts end at "equal to" with no value, so they read as a fragment that expects
            // an amount after it.
            msg.LocalName = "يجب أن يكون المبلغ يساوي";
            msg.EnglishName = "The amount must be equal to";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 97;
            msg.LocalName = "يجب إضافة الطلبيات أولا";
            msg.EnglishName = "Please add orders first";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 98;
            msg.LocalName = "يجب أن يكون الخاصية مطابقًه";
            msg.EnglishName = "The Property must be correspond";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 99;
            msg.LocalName = "يجب أن يتم الحذف بترتيب تنازلي";
            msg.EnglishName = "Deleting must be done by descending order";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 100;
            // Like number 96, this text ends at "Greater Than" with no value after it. Number 109,
            // "Less than", is the matching fragment.
            msg.LocalName = "يجب أن يكون المبلغ أكبر من";
            msg.EnglishName = "The amount must be Greater Than";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }

            // Number 101 is the calculation-completed notice, worded as a status rather than an
            // error.
            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 101;
            msg.LocalName = "تم الانتهاء من الاحتساب";
            msg.EnglishName = "The calculation is completed";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 102;
            msg.LocalName = "لا يحتوي العنصر على ميزة تاريخ انتهاء الصلاحية ، يرجى تعيين ميزة تاريخ انتهاء الصلاحية";
            msg.EnglishName = "Item Has No Expiry date feature,Please set Expiry Date feature";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            msg = new Data.VO.Commons.MessageVO();
            // The method jumps from 102 to 105 here, so no block writes 103 or 104. Later it jumps
            // from 113 to 115 and from 121 to 123, leaving 114 and 122 unwritten.
            msg.Number = 105;
            msg.LocalName = "تم إدخال البيان سابقا";
            msg.EnglishName = "the Note has been captured already";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }

            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 106;
            msg.LocalName = "هناك بعض الفواتير قيد الإنتظار";
            msg.EnglishName = "there are some invoices On Hold";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            // The blank line inside this block's braces does not change its behaviour; it persists
            // under the same true-only condition as every other block.
            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 107;
            msg.LocalName = "لا يمكن تحصيل الشيكات المحذوفه";
            msg.EnglishName = "Deleted checks cannot be collected";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);

            }

            // Number 108 asks for a cost center, in the same "please select" pattern as numbers
            // 51, 52 and 76.
            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 108;
            msg.LocalName = "يرجى تحديد مركز كلفة";
            msg.EnglishName = "Please select a CostCenter";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }

            // Both texts are just "Less than", a fragment with no subject or value, and they are
            // stored as such.
            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 109;
            msg.LocalName = "أقل من";
            msg.EnglishName = "Less than";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }

            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 110;
            msg.LocalName = "السعر الجديد يساوي السعر الحالي";
            // The English text contains a double space before "price", and it is stored as
            // written.
            msg.EnglishName = "The new price is equal to the current  price";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }

            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 111;
            msg.LocalName = "يجب حفظ الحركة أولا";
            msg.EnglishName = "The transaction must be saved first";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }

            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 112;
            msg.LocalName = "هذا العنصر غير موجود في الخاصية";
            msg.EnglishName = "This item doesn't exist in the property";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            // Numbers 113 onward use full sentences ending in a period in both languages. The
            // local text here ends with two periods, and it is stored unchanged.
            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 113;
            msg.LocalName = "لم يتم العثور على الكائن المطلوب في قاعدة البيانات. يرجى التحقق أو البحث عن كائن آخر..";
            msg.EnglishName = "The requested object was not found in the database. Please verify or search for another.";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }

            // This block follows number 113 directly, so 114 has no entry written by this method.
            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 115;
            msg.LocalName = "عذرًا، هذا الطلب يحتوي بالفعل على أمر إغلاق. يرجى فتح أمر الإغلاق المرتبط إذا كنت ترغب في التعديل.";
            msg.EnglishName = "Sorry, this order already has a close order. Please open the associated close order if you want to make modifications.";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 116;
            // The 24 hours appears only in the texts; nothing in this method measures a shift
            // duration.
            msg.LocalName = "تم تجاوز مدة الوردية القصوى البالغة 24 ساعة.";
            msg.EnglishName = "The maximum shift duration of 24 hours has been exceeded.";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 117;
            msg.LocalName = "النص المقدم لا يتطابق مع الصيغة المطلوبة. يرجى تقديم النص بالصيغة الصحيحة.";
            msg.EnglishName = "The provided text does not match the required format. Please provide the text in the correct format.";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }

            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 118;
            msg.LocalName = "يجب تكوين إعدادات النظام قبل المتابعة.";
            msg.EnglishName = "System settings must be configured before continuing.";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 119;
            msg.LocalName = "جدول البيانات فارغ. يرجى إضافة سجلات.";
            msg.EnglishName = "The grid is empty. Please add records.";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            // Number 120 is the generic permission text. Number 55 is the narrower text about the
            // discount limit.
            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 120;
            msg.LocalName = "ليس لديك الصلاحية لتنفيذ هذا الإجراء.";
            msg.EnglishName = "You do not have permission to perform this action.";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }

            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 121;
            msg.LocalName = "الكمية المطلوبة تتجاوز الكمية المتوفرة.";
            msg.EnglishName = "The requested quantity exceeds the available quantity.";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }

            msg = new Data.VO.Commons.MessageVO();
            // This block follows number 121 directly, so 122 has no entry written by this method.
            msg.Number = 123;
            msg.LocalName = "هذا الحقل مطلوب، يرجى تقديم القيمة المطلوبة.";
            msg.EnglishName = "This field is required. Please provide the required value.";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 124;
            msg.LocalName = "يجب أن يكون الأصل من النوع الرئيسي. يرجى تحديد أصل رئيسي.";
            msg.EnglishName = "The parent must be of Main type. Please select a Main parent.";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


            // A new message is added by copying one of these blocks
            // with an unused number and filling in both texts.
            msg = new Data.VO.Commons.MessageVO();
            // Numbers 125 to 129 are the highest this method writes. The check and persist work
            // exactly as in the first block.
            msg.Number = 125;
            msg.LocalName = "هذا الصنف أو المستودع موجود مسبقًا، يرجى اختيار آخر.";
            msg.EnglishName = "This item or store already exists, please choose another.";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }

            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 126;
            msg.LocalName = "لا يمكن أن يكون الأب هو العنصر نفسه، يرجى اختيار أب آخر";
            msg.EnglishName = "The parent can not be the item itself, please select another parent";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }

            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 127;
            // The 100 % is text only; no percentages are added up here.
            msg.LocalName = "يجب أن يكون مجموع نسب التوزيع 100%";
            msg.EnglishName = "The allocation percentages must total 100 %";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }

            // Number 128 is the credit-limit refusal. This method only stores the text and reads
            // no customer balance.
            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 128;
            msg.LocalName = "تم رفض المعاملة، وصل رصيد العميل إلى حد الائتمان";
            msg.EnglishName = "The transaction is refused, the customer's balance has reached the credit limit";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }

            // Last block: once this check, and any write it triggers, completes, the method
            // returns and its Task finishes. An exception here still propagates through the
            // returned Task.
            msg = new Data.VO.Commons.MessageVO();
            msg.Number = 129;
            msg.LocalName = "السجل مقفل لهذا التاريخ ولا يمكن تعديله";
            msg.EnglishName = "The record is locked for this date and can not be changed";
            if (await dao.isNumerExist(msg.Number))
            {
                await dao.PersistAsync(msg);
            }


        }


    }
}
