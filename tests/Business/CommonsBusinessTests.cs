/*
 * Exercises common business services against the shared database: server-side lookup search,
 * recurring schedule task generation, reporting reminders and their cron text, report numbering
 * and lookup by form, nationality name uniqueness, the single voucher settings row, and the card
 * terminal's replies. Each database test first calls NewUser, which connects, clears the session
 * and seeds the message catalogue and defaults once per process, then LogIn, so business calls run
 * as that administrator. Records take unique codes and names from Unique, so repeated runs on the
 * same database do not collide. SessionClear between a save and a read makes the read come back
 * through a fresh session.
 */
using Business;
using Business.Commons;
using Business.Commons.Reminder;
using Business.Settings;
using Data.DAO.Commons;
using Data.DAO.Commons.Reminder;
using Data.DAO.Settings;
using Data.Search;
using Data.VO.Commons;
using Data.VO.Commons.Reminder;
using Data.VO.Settings;
using static Tests.Business.BusinessSession;

namespace Tests.Business;

/// <summary>
/// Tests in one xUnit collection never run in parallel, which these need because they share one
/// database and the static session state that LogIn sets.
/// </summary>
[Collection("Database")]
public class CommonsBusinessTests
{
    [Fact]
    public async Task The_server_select_lookups_find_records_by_their_text()
    {
        // The user is both logged in and searched for, so the Users lookup below has a known row
        // to find by its unique user name.
        var user = await NewUser();
        LogIn(user);
        var nationality = new NationalityVO { Code = Unique("N"), LocalName = Unique("Nationality "), EnglishName = Unique("Nationality ") };
        // The nationality goes through its business class and the patient straight through a DAO;
        // only their lookups are under test here.
        await new NationalityBE().Persist(nationality);
        var patient = new PatientVO { Code = Unique("PT"), LocalName = Unique("Patient "), EnglishName = Unique("Patient ") };
        await new MessageDAO().PersistAsync(patient);
        var be = new ServerSelectBE();

        // The search text is the nationality's unique local name, so only the empty entry and this
        // one record can match.
        var nationalities = await be.Search<NationalityVO>(SearchKinds.Nationality, nationality.LocalName);
        // The nationality lookup offers an empty entry first, so a record can be left without one.
        Assert.Equal(new Guid?[] { Guid.Empty, nationality.Id }, nationalities.Select(o => (Guid?)o.Id));
        // The patient is found by its code, not its name, and exactly one record is expected.
        Assert.Equal(new[] { patient.Id }, (await be.Search<PatientVO>(SearchKinds.Patient, patient.Code)).Select(o => o.Id));
        // SearchBy takes a search holder with a kind and text and returns untyped results, hence
        // the cast to UserVO before comparing ids.
        var users = (await be.SearchBy(new ServerSelectSH { Kind = SearchKinds.Users, SearchText = user.UserName })).Cast<global::Data.UserVO>();
        Assert.Equal(new[] { user.Id }, users.Select(o => o.Id));
        // A fresh unique text matches no patient, so the result is empty rather than null.
        Assert.Empty(await be.Search<PatientVO>(SearchKinds.Patient, Unique("nobody ")));
    }

    [Fact]
    public async Task A_schedule_made_again_after_its_tasks_were_saved_makes_no_task_on_a_saved_date()
    {
        // NewUser seeds the catalogue and defaults before LogIn, so the order of these two calls
        // matters.
        LogIn(await NewUser());
        // Monthly on the 10th from 10 January 2030, three occurrences: the tasks fall on 10
        // January, 10 February and 10 March.
        var schedule = new ScheduleRecurringVO { Kind = ScheduleRecurringVO.Kinds.MONTHLY, Every = 1, MonthlyOnDay = 10, StartDate = new DateTime(2030, 1, 10), OccurrenceNumber = 3, Amount = 300, ChequeNumber = "1001" };
        // The created tasks are added to the schedule so that persisting it saves them with it.
        foreach (var task in await new ScheduleRecurringBE().CreateTaskRecurring(schedule))
            schedule.RecurringTasks.Add(task);
        await new ScheduleRecurringDAO().PersistAsync(schedule);
        // Clearing the session makes the schedule be read back from the database, with its tasks
        // as stored, not as the instance just saved.
        global::Data.DAO.RepositoryBase.SessionClear();

        var saved = await new ScheduleRecurringDAO().GetScheduleRecurring(schedule.Id);
        Assert.Equal(new[] { new DateTime(2030, 1, 10), new DateTime(2030, 2, 10), new DateTime(2030, 3, 10) }, saved.RecurringTasks.Select(o => o.TaskDate));
        // The first task's date, the start date, is saved already, like the others.
        Assert.Empty(await new ScheduleRecurringBE().CreateTaskRecurring(saved));
        // The schedule the session holds now has a task list of its own, which no later flush should meet.
        global::Data.DAO.RepositoryBase.SessionClear();
    }

    [Fact]
    public async Task A_schedule_steps_to_its_weekday_every_second_week_and_to_28_February_in_a_common_year()
    {
        LogIn(await NewUser());
        // From Wednesday 1 January 2025, on Mondays every second week.
        var weekly = await new ScheduleRecurringBE().CreateTaskRecurring(new ScheduleRecurringVO { Kind = ScheduleRecurringVO.Kinds.WEEKLY, Every = 2, Monday = true, StartDate = new DateTime(2025, 1, 1), OccurrenceNumber = 4, Amount = 100, ChequeNumber = "1" });
        // The first task is the start date itself, a Wednesday, so it is skipped before checking
        // weekdays and gaps.
        var dates = weekly.Select(o => o.TaskDate).Skip(1).ToList();
        Assert.All(dates, date => Assert.Equal(DayOfWeek.Monday, date.DayOfWeek));
        // Four occurrences leave three Monday dates after the skip; each pair of neighbours must
        // be 14 days apart, giving two gaps of 14.
        Assert.Equal(new[] { 14.0, 14.0 }, dates.Zip(dates.Skip(1), (a, b) => (b - a).TotalDays));

        // Every year on 29 February, from a leap year.
        var yearly = await new ScheduleRecurringBE().CreateTaskRecurring(new ScheduleRecurringVO { Kind = ScheduleRecurringVO.Kinds.YEARLY, Every = 1, YearlyOnDate = new DateTime(2024, 2, 29), StartDate = new DateTime(2024, 2, 29), OccurrenceNumber = 3, Amount = 300, ChequeNumber = "1" });
        // 2025 and 2026 have no 29 February, so those years fall back to the 28th while 2024 keeps
        // the 29th.
        Assert.Equal(new[] { new DateTime(2024, 2, 29), new DateTime(2025, 2, 28), new DateTime(2026, 2, 28) }, yearly.Select(o => o.TaskDate));
    }

    [Fact]
    public async Task A_reporting_reminder_is_saved_with_the_cron_of_its_day_of_month_weekday_or_hour()
    {
        LogIn(await NewUser());
        var report = new ReportVO { LocalName = Unique("Report "), FormID = "Invoices", ReportPath = "Invoices.repx" };
        await new MessageDAO().PersistAsync(report);
        // Each call saves one reporting reminder with the given schedule through ReminderBE, which
        // derives the cron text, then clears the session so the next read comes from the database.
        async Task<ReminderVO> Saved(global::Data.Services.Common.CronScheduleService schedule)
        {
            var reminder = new ReminderVO { LocalName = Unique("Reminder "), TriggerKind = ReminderVO.TriggerKinds.Reporting, ReportingKind = ReminderVO.ReportingKinds.InvoiceList, Report = report, CronScheduleService = schedule };
            // The reminder gets one receiver that points back to it.
            reminder.ReminderReceivers.Add(new ReminderReceiverVO { Reminder = reminder });
            await new ReminderBE().Persist(reminder);
            global::Data.DAO.RepositoryBase.SessionClear();
            return reminder;
        }

        // The expected strings use the seven-field Quartz form: seconds, minutes, hours, day of
        // month, month, day of week, year. Here that is 07:00:00 on the 15th of every month.
        var monthly = await Saved(new() { Time = TimeSpan.FromHours(7), Day = global::Data.Services.Common.CronScheduleService.DayOfMonth.Day15 });
        Assert.Equal("0 0 7 15 * ? *", (await new ReminderDAO().GetReminder(monthly.Id)).CronExpression);
        // A weekday leaves the day of the month open ("?"), which a schedule with a weekday needs.
        var weekly = await Saved(new() { Time = TimeSpan.FromHours(7), Week = global::Data.Services.Common.CronScheduleService.WeekDay.Monday });
        // In the Quartz day-of-week field Sunday is 1, so Monday is written as 2.
        Assert.Equal("0 0 7 ? * 2 *", (await new ReminderDAO().GetReminder(weekly.Id)).CronExpression);
        // Every hour, at half past.
        var hourly = await Saved(new() { Time = TimeSpan.FromMinutes(30), EveryHour = true });
        Assert.Equal("0 30 * * * ? *", (await new ReminderDAO().GetReminder(hourly.Id)).CronExpression);
        // The thirty-minute time is also kept on the reminder as its sending time.
        Assert.Equal(TimeSpan.FromMinutes(30), hourly.SendingTime);
    }

    [Fact]
    public async Task New_reports_saved_together_each_take_their_own_id_and_the_next_numbers()
    {
        LogIn(await NewUser());
        // The test expects the first report to take the number getLastNumber returned and the
        // second one more than that.
        var last = await new ReportDAO().getLastNumber();
        var reports = new List<ReportVO> { new() { LocalName = Unique("Report "), FormID = "Invoices", ReportPath = "A.repx" }, new() { LocalName = Unique("Report "), FormID = "Invoices", ReportPath = "B.repx" } };
        await new ReportBE().Persist(reports);

        // A separate session reads each stored report by id, so the numbers checked are the saved
        // ones.
        using var session = await global::Data.DAO.RepositoryBase.GetSessionForAsyncOperation();
        foreach (var (report, number) in reports.Zip(new[] { last, last + 1 }))
        {
            var stored = await session.GetAsync<ReportVO>(report.Id);
            Assert.Equal((report.LocalName, number), (stored.LocalName, stored.Number));
        }
    }

    [Fact]
    public async Task A_second_nationality_of_the_same_name_is_refused_with_the_catalogue_message()
    {
        LogIn(await NewUser());
        var name = Unique("Nationality ");
        await new NationalityBE().Persist(new NationalityVO { Code = Unique("N"), LocalName = name });

        // The second nationality has a different code but the same local name, which is what the
        // business class refuses.
        var error = await Assert.ThrowsAsync<BEException>(() => new NationalityBE().Persist(new NationalityVO { Code = Unique("N"), LocalName = name }));
        // The detail text comes from the message catalogue that NewUser loads with UpdateMessages.
        Assert.Equal("this Name is exist, please type another one", error.DetailMessage);
    }

    [Fact]
    public async Task A_report_of_a_form_is_found_for_any_mode_when_no_mode_is_given()
    {
        LogIn(await NewUser());
        var report = new ReportVO { LocalName = Unique("Report "), FormID = Unique("Form"), Mode = "Sale", ReportPath = "A.repx" };
        await new MessageDAO().PersistAsync(report);

        // A null mode matches the report of that form whatever its mode, here "Sale".
        Assert.Equal(report.Id, (await new ReportDAO().GetReportBy(report.FormID, null)).Id);
        Assert.Equal(report.Id, (await new ReportDAO().GetReportBy(report.FormID, "Sale")).Id);
        // A mode other than the stored one finds nothing, so the result is null.
        Assert.Null(await new ReportDAO().GetReportBy(report.FormID, "Purchase"));
    }

    [Fact]
    public async Task The_voucher_settings_row_is_saved_again_and_a_second_row_is_refused()
    {
        LogIn(await NewUser());
        // The business class and the DAO work on the same single settings row throughout.
        var (be, dao) = (new VoucherSettingsBE(), new VoucherSettingsDAO());
        // The stored row, or the first one on a new database, saved as read.
        await be.Persist(await dao.GetVoucherSettings());
        global::Data.DAO.RepositoryBase.SessionClear();
        var settings = await dao.GetVoucherSettings();
        // The row read back through a fresh session is saved a second time, which must succeed.
        await be.Persist(settings);

        // A new settings object is a second row, and is refused with OnlyOneIsDefault in the
        // exception's HResult.
        var error = await Assert.ThrowsAsync<BEException>(() => be.Persist(new VoucherSettingsVO { IsPost = settings.IsPost }));
        Assert.Equal((int)BEException.MessageNumber.OnlyOneIsDefault, error.HResult);
        // After the refusal the table still holds one row.
        Assert.Equal(1, await dao.GetRowsCount());
    }

    [Fact]
    public void The_card_terminal_is_shown_a_card_failure_prompt_and_not_an_approved_reply()
    {
        // The terminal on this machine: one line a request, each answered OK.
        var terminal = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        // Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
        terminal.Start();
        using var stop = new CancellationTokenSource();
        // The listener task serves one client; it answers each line read with "OK" and stops when
        // the stream ends or the token is cancelled.
        _ = Task.Run(async () =>
        {
            using var client = await terminal.AcceptTcpClientAsync();
            using var reader = new StreamReader(client.GetStream());
            using var writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
            while (await reader.ReadLineAsync(stop.Token) != null)
                await writer.WriteLineAsync("OK");
        });
        var port = ((System.Net.IPEndPoint)terminal.LocalEndpoint).Port;
        var machine = new global::Data.CommonMethods.PaymentMachine { server = "127.0.0.1", PortName = port.ToString(),
            TerminalType = global::Data.CommonMethods.PaymentMachine.TerminalTypes.Ngenius };
        var ngenius = new global::Business.Commons.NgeniusPaymentMachine.NgeniusTerminal();
        // The terminal client connects to the local listener before any transaction update is
        // sent.
        Assert.True(ngenius.Connect("127.0.0.1", port));

        var failure = ngenius.updateTransaction(machine, "1150", "PIN Entry timed out, remove card and click OK");
        var approved = ngenius.updateTransaction(machine, "1150", "{\"complete\": true, \"authCode\": \"A1\", \"cardType\": \"Diners Club\", \"sourceid\": \"7\"}");
        ngenius.Disconnect();
        // Cancelling the token ends the listener's read loop before the listener is stopped.
        stop.Cancel();
        terminal.Stop();

        // The test expects the failure prompt to bring back the terminal's "OK" and the approved
        // JSON to give an empty string.
        Assert.Equal(("OK", ""), (failure, approved));
    }
}
