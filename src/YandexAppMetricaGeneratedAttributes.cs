/*
 * Builds user-profile updates for three attributes, gender, name and notifications enabled, and
 * collects them in a profile. Each attribute yields an update that carries its name, an operation
 * ("withValue" or "withValueReset") and, when setting, the value. Gender is passed as its enum
 * name, such as "FEMALE". YandexAppMetricaUserProfile queues the updates in call order and returns
 * itself, so calls can be chained.
 */
using System.Collections.Generic;

public class YandexAppMetricaGenderAttribute {
    private const string AttributeName = "gender";

    public enum Gender {
        MALE,
        FEMALE,
        OTHER,
    }

    public YandexAppMetricaUserProfileUpdate WithValue(Gender value) {
        return new YandexAppMetricaUserProfileUpdate(AttributeName, "withValue", null, new object [] { value.ToString() });
    }

    public YandexAppMetricaUserProfileUpdate WithValueReset() {
        // Clears the attribute, so no value is passed.
        return new YandexAppMetricaUserProfileUpdate(AttributeName, "withValueReset");
    }
}

public class YandexAppMetricaNameAttribute {
    private const string AttributeName = "name";

    public YandexAppMetricaUserProfileUpdate WithValue(string value) {
        return new YandexAppMetricaUserProfileUpdate(AttributeName, "withValue", null, new object [] { value });
    }

    public YandexAppMetricaUserProfileUpdate WithValueReset() {
        return new YandexAppMetricaUserProfileUpdate(AttributeName, "withValueReset");
    }
}

public class YandexAppMetricaNotificationsEnabledAttribute {
    private const string AttributeName = "notificationsEnabled";

    public YandexAppMetricaUserProfileUpdate WithValue(bool value) {
        return new YandexAppMetricaUserProfileUpdate(AttributeName, "withValue", null, new object [] { value });
    }

    public YandexAppMetricaUserProfileUpdate WithValueReset() {
        return new YandexAppMetricaUserProfileUpdate(AttributeName, "withValueReset");
    }
}
public class YandexAppMetricaUserProfile
{

    private readonly List<YandexAppMetricaUserProfileUpdate> Updates = new List<YandexAppMetricaUserProfileUpdate>();

    public List<YandexAppMetricaUserProfileUpdate> GetUserProfileUpdates()
    {
        // Returns a copy, so callers can't change the queued updates.
        return new List<YandexAppMetricaUserProfileUpdate>(Updates);
    }

    public YandexAppMetricaUserProfile Apply(YandexAppMetricaUserProfileUpdate update)
    {
        Updates.Add(update);
        return this;
    }

    /// <summary>
    /// Appends in list order, and repeated updates for the same attribute are all kept.
    /// </summary>
    public YandexAppMetricaUserProfile ApplyFromArray(List<YandexAppMetricaUserProfileUpdate> updates)
    {
        Updates.AddRange(updates);
        return this;
    }
}
