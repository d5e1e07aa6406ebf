-- A colour lover: buys a painting of many colours, never one of a single colour.
addCriteria("score.colorComplexity >= 0.02 and score.timeSpent >= 15", { "Quelles couleurs ! Votre prix sera le mien.", "Je cherchais exactement ceci." })
addCriteria("score.colorComplexity < 0.02 or score.timeSpent < 15", { "Où sont passées les couleurs ?", "Trop gris pour moi." })

function evaluatePainting(score)
  local buying = criteria[1].func(score) and not isSingleColor(score)
  local lines = criteria[buying and 1 or 2].dialogues
  return {
    buying = buying,
    dialogue = lines[random.intrange(1, #lines + 1)],
    bid = math.floor(score.basePrice * (1.5 + fame) * random.range(0.9, 1.1)),
    fameGain = buying and 0.06 or 0
  }
end
