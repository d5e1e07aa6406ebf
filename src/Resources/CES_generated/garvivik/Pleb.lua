-- A passer-by: buys a painting that someone has clearly spent time on.
addCriteria("score.timeSpent >= 20 and score.brushStrokes >= 0.04", { "Ça, c'est du travail. Je le prends !", "Parfait pour ma cuisine." })
addCriteria("score.timeSpent < 20 or score.brushStrokes < 0.04", { "C'est fini ?", "Je pourrais faire pareil." })

function evaluatePainting(score)
  local buying = criteria[1].func(score)
  local lines = criteria[buying and 1 or 2].dialogues
  sys.log("Pleb judges a painting: " .. tostring(buying))
  return {
    buying = buying,
    dialogue = lines[random.intrange(1, #lines + 1)],
    bid = math.floor(score.basePrice * (1 + fame)),
    fameGain = buying and 0.05 or 0
  }
end
