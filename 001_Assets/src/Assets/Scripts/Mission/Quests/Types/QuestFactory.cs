/*
 * Creates quest objects, either fresh for a side or from a save string. GenerateNewQuest accepts
 * only transport, security and syndicate and draws a type uniformly from that side's table. It
 * constructs the quest and lets its Generate fill it, returning null when that fails.
 * LoadQuestFromString reads the type number from the first '|' field and hands the whole string to
 * the new quest.
 */
using System;
using UnityEngine;

public class QuestFactory
{
    public static IQuest GenerateNewQuest(eNation n)
    {
        if (n != eNation.transport && n != eNation.security && n != eNation.syndicate)
        {
            return null;
        }
        IQuest quest = CreateNewQuest(GetQuestByNation(n));
        if (quest == null)
	{
            return null;
	}
        if (!quest.Generate())
	{
            return null;
	}
        return quest;
    }

    public static IQuest GenerateNewWarQuest()
    {
        // War battle quests bypass the per-side tables and always use the one type.
        IQuest quest = CreateNewQuest(QuestFactory.QType.warBattle);
        if (quest == null)
	{
            return null;
	}
        if (!quest.Generate())
	{
            return null;
	}
        return quest;
    }

    public static IQuest LoadQuestFromString(string s)
    {
        string[] parts = s.Split('|', StringSplitOptions.None);
        // A string without any '|' yields no quest.
        if (parts.Length < 2)
	{
            return null;
	}
        IQuest quest = CreateNewQuest((QuestFactory.QType)int.Parse(parts[0]));
        // The quest gets the whole string, type field included, so each LoadFromString starts
        // reading at field 1.
        quest.LoadFromString(s);
        return quest;
    }

    private static IQuest CreateNewQuest(QuestFactory.QType type)
    {
        switch (type)
        {
            case QuestFactory.QType.passenger:
                return new QuestPassenger();
            case QuestFactory.QType.eliminate:
                return new QuestEliminate();
            case QuestFactory.QType.cargo:
                return new QuestCargo();
            case QuestFactory.QType.smuggle:
                return new QuestSmuggle();
            case QuestFactory.QType.stealCargo:
                return new QuestStealCargo();
            case QuestFactory.QType.protect:
                return new QuestProtect();
            case QuestFactory.QType.escort:
                return new QuestEscort();
            case QuestFactory.QType.rescue:
                return new QuestRescue();
            case QuestFactory.QType.ransom:
                return new QuestRansom();
            case QuestFactory.QType.prisoner:
                return new QuestPrisoner();
            case QuestFactory.QType.warBattle:
                return new QuestWarBattle();
            // Unknown type numbers, num included, become a passenger quest.
            default:
                return new QuestPassenger();
        }
    }

    private static QuestFactory.QType GetQuestByNation(eNation n)
    {
        QuestFactory.QType[] questTypes = null;
        switch (n)
        {
            case eNation.syndicate:
                questTypes = syn;
                break;
            case eNation.security:
                questTypes = sec;
                break;
            case eNation.transport:
                questTypes = trn;
                break;
        }
        // Sides without a table fall back to passenger, though GenerateNewQuest already filters
        // them out.
        QuestFactory.QType result = QuestFactory.QType.passenger;
        if (questTypes != null)
        {
            result = questTypes[UnityEngine.Random.Range(0, questTypes.Length)];
        }
        return result;
    }

    private static readonly QuestFactory.QType[] syn = new QuestFactory.QType[]
    {
        QuestFactory.QType.smuggle,
        QuestFactory.QType.stealCargo,
        QuestFactory.QType.ransom
    };

    private static readonly QuestFactory.QType[] sec = new QuestFactory.QType[]
    {
        QuestFactory.QType.eliminate,
        QuestFactory.QType.protect,
        QuestFactory.QType.rescue,
        QuestFactory.QType.prisoner
    };

    private static readonly QuestFactory.QType[] trn = new QuestFactory.QType[]
    {
        QuestFactory.QType.passenger,
        QuestFactory.QType.cargo,
        QuestFactory.QType.escort
    };

    /// <summary>
    /// Numeric values are written into save strings, so cargo is stored as 2, and reordering
    /// members would change how saved quests load. num marks no type.
    /// </summary>
    public enum QType
    {
        passenger,
        eliminate,
        cargo,
        smuggle,
        stealCargo,
        protect,
        escort,
        prisoner,
        ransom,
        rescue,
        warBattle,
        num
    }
}
